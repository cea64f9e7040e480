/*
 * Maps a clubber to dbo.Clubbers. The club is held only as a nullable ClubId, with an association
 * to Club for lookups.
 */
using System.Data.Linq.Mapping;

namespace BulletOnRails4NET.Models
{
    /// <summary>
    /// Example model: a member, who belongs to a club through ClubId.
    /// </summary>
    [Table(Name = "dbo.Clubbers")]
    public class Clubber : CrudModel
    {
        [Column(DbType = "Int NOT NULL IDENTITY", IsPrimaryKey = true, IsDbGenerated = true, CanBeNull = false)]
        public int ClubberId { get; set; }

        [Column(DbType = "NVarChar(50) NOT NULL", CanBeNull = false)]
        public string Name { get; set; }

        /// <summary>
        /// The regex Char\((\d+)\) reads 1 from NChar(1), so "MF" is refused and "F" accepted.
        /// </summary>
        [Column(DbType = "NChar(1)")]
        public string Gender { get; set; }

        [Column(DbType = "NVarChar(50)")]
        public string Password { get; set; }

        [Column(DbType = "Text")]
        public string Notes { get; set; }

        /// <summary>
        /// Nullable with no NOT NULL, so a blank form value clears it without a violation.
        /// AssignClubbers sets it to a club's id or to null.
        /// </summary>
        [Column(DbType = "Int")]
        public int? ClubId { get; set; }

        [Association(ThisKey = "ClubId", IsForeignKey = true)]
        public Club Club { get; set; }

        public override string ToString()
        {
            return this.Name;
        }
    }
}
