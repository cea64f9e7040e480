using BulletOnRails4NET.Models;

namespace BulletOnRails4NET.Controllers
{
    /// <summary>
    /// Example scaffold: the clubs.
    /// </summary>
    public class ClubController : ScaffoldController<Club>
    {
    }
}
