/*
 * Maps a SQLite table whose unsigned Id is assigned by the database on insert, alongside
 * ClaveFracc, IDPropiedad, NombrePropiedad and EstatusMorosidad.
 */
using SQLite;

namespace com.obmevel.fenvimex.Containers.DB
{
    public class PropiedadesTableDB
    {
        [PrimaryKey, NotNull, AutoIncrement]
        public uint Id
        {
            get
            {
                return id;
            }

            set
            {
                // Writes the backing field only when the value changes; an equal value leaves it
                // as is.
                if (id != value)
                {
                    id = value;
                }
            }
        }
        public string ClaveFracc { get; set; }
        public int IDPropiedad { get; set; }
        public string NombrePropiedad { get; set; }
        public int EstatusMorosidad { get; set; }

        private uint id;
    }
}
