using BulletOnRails4NET.Models;

namespace BulletOnRails4NET.Controllers
{
    /// <summary>
    /// Example admin-only scaffold: the clubbers.
    /// </summary>
    public class ClubberController : AdminScaffoldController<Clubber>
    {
    }
}
