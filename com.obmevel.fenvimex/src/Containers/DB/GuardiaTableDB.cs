/*
 * Maps a SQLite table keyed by IDGuardia, storing three name parts, Corporacion and a small
 * picture as a string.
 */
using SQLite;

namespace com.obmevel.fenvimex.Containers.DB
{
    public class GuardiaTableDB
    {
        [PrimaryKey]
        public string IDGuardia { get; set; }

        public string SmallProfilePicture64B { get; set; }

        public string Nombre { get; set; }
        public string ApellidoPaterno { get; set; }
        public string ApellidoMaterno { get; set; }
        public string Corporacion { get; set; }
    }
}
