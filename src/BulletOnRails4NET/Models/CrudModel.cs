using System.Data.Linq.Mapping;
using System.Linq;
using System.Reflection;

namespace BulletOnRails4NET.Models
{
    /// <summary>
    /// The base of every model that the scaffold controllers serve.
    /// </summary>
    public abstract class CrudModel
    {
        /// <summary>
        /// The value of the property mapped as the primary key.
        /// </summary>
        public int GetId()
        {
            var key = this.GetType().GetProperties().First(p => p.GetCustomAttributes(typeof(ColumnAttribute), true)
                                                                  .Cast<ColumnAttribute>().Any(c => c.IsPrimaryKey));
            return (int)key.GetValue(this, null);
        }

        /// <summary>
        /// The values of the given properties as strings, "" for null: the cells of a grid row.
        /// </summary>
        public string[] GetPropertyValuesAsString(PropertyInfo[] properties)
        {
            return properties.Select(p => (p.GetValue(this, null) ?? "").ToString()).ToArray();
        }
    }
}
