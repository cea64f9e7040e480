/*
 * Maps a club to the dbo.Clubs table through LINQ to SQL attributes, which the scaffold reads to
 * build grids, forms and checks.
 */
using System.Data.Linq.Mapping;

namespace BulletOnRails4NET.Models
{
    /// <summary>
    /// Example model: a club that clubbers enrol in.
    /// </summary>
    [Table(Name = "dbo.Clubs")]
    public class Club : CrudModel
    {
        /// <summary>
        /// Primary key and database-generated, so the repository numbers it on insert and form
        /// values never set it.
        /// </summary>
        [Column(DbType = "Int NOT NULL IDENTITY", IsPrimaryKey = true, IsDbGenerated = true, CanBeNull = false)]
        public int ClubId { get; set; }

        /// <summary>
        /// NOT NULL with NVarChar(50): a blank name is refused as required, and more than 50
        /// characters as too long.
        /// </summary>
        [Column(DbType = "NVarChar(50) NOT NULL", CanBeNull = false)]
        public string Name { get; set; }

        public override string ToString()
        {
            return this.Name;
        }
    }
}
