/*
 * Holds one guard's details for a list row: name parts, corporation, photos as byte arrays, and
 * button text, color, image and row style for display. CopyFrom fills it from a GuardiaTableDB
 * row, while ToGuardiaContainerResp and FromGuardiaContainerResp convert to and from
 * GuardiaContainerResp. None of these methods touch the styling fields, so those are set
 * elsewhere.
 */
using com.obmevel.SharedElementsNetCore.Containers;
using com.obmevel.fenvimex.Containers.DB;
using System;
using Xamarin.Forms;

namespace com.obmevel.fenvimex.Containers
{
    public class GuardiasContainer
    {
        public string IdGuardia { get; set; }
        public string NombreCompletoGuardia { get; set; }
        public string Nombre { get; set; }
        public string ApellidoPaterno { get; set; }
        public string ApellidoMaterno { get; set; }
        public string Corporacion { get; set; }
        public Byte[] MiniFotoGuardia { get; set; }
        public Byte[] FotoGuardia { get; set; }
        public bool NoAvisos { get; set; }
        public Style StyleRenglon { get; set; }
        public string BotonTexto { get; set; }
        public Color BotonColor { get; set; }
        public ImageSource BotonImageSource { get; set; }
        public GuardiasContainer()
        {
            this.NoAvisos = false;
        }
        /// <summary>
        /// Copies id, name parts and Corporacion from a database row and leaves photos and styling
        /// as they were; a null datos throws on the first access.
        /// </summary>
        public void CopyFrom(GuardiaTableDB datos)
        {
            this.IdGuardia = datos.IDGuardia;
            this.Nombre = datos.Nombre;
            this.ApellidoPaterno= datos.ApellidoPaterno;
            this.ApellidoMaterno = datos.ApellidoMaterno;
            // Built once from the three parts with single spaces, so "A", "B", "C" gives "A B C";
            // a null part becomes empty and leaves a double space. Later changes to the parts do
            // not update it.
            this.NombreCompletoGuardia = Nombre + " " + ApellidoPaterno + " " + ApellidoMaterno;
            this.Corporacion = datos.Corporacion;
        }

        /// <summary>
        /// Builds a new response carrying both photo arrays; the arrays are shared by reference,
        /// not copied.
        /// </summary>
        public GuardiaContainerResp ToGuardiaContainerResp()
        {
            return new GuardiaContainerResp
            {
                IdGuardia = this.IdGuardia,
                Nombre = this.Nombre,
                ApellidoPaterno = this.ApellidoPaterno,
                ApellidoMaterno = this.ApellidoMaterno,
                Corporacion = this.Corporacion,
                MiniFotoGuardia = this.MiniFotoGuardia,
                FotoGuardia = this.FotoGuardia
            };
        }

        /// <summary>
        /// The object initializer runs the parameterless constructor, so NoAvisos starts false;
        /// NombreCompletoGuardia and FotoGuardia are left unset.
        /// </summary>
        public static GuardiasContainer FromGuardiaContainerResp(GuardiaContainerResp datosIn)
        {
            return new GuardiasContainer {
                IdGuardia = datosIn.IdGuardia,
                Nombre = datosIn.Nombre,
                ApellidoPaterno = datosIn.ApellidoPaterno,
                ApellidoMaterno = datosIn.ApellidoMaterno,
                Corporacion = datosIn.Corporacion,
                MiniFotoGuardia = datosIn.MiniFotoGuardia
            };
        }
    }
}
