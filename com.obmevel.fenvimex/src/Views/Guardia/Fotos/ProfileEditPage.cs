namespace com.obmevel.fenvimex.Views.Guardia.Fotos
{
    /// <summary>
    /// The guard's profile photo after capture: TomarFotoPage navigates here without a query,
    /// always for FOTOGUARDIA.jpg. "Aceptar" returns to AgregarGuardia, which loads the file when
    /// it appears.
    /// </summary>
    public class ProfileEditPage : EditarFotoCapturadaPage
    {
        public ProfileEditPage()
        {
            TipoImagen = "FOTOGUARDIA";
        }
    }
}
