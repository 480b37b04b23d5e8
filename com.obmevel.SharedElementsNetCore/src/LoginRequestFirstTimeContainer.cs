/*
 * Groups what a first login returns: the service response, the user token, a table value and
 * permission fields.
 */
namespace com.obmevel.SharedElementsNetCore.Containers
{
    public class LoginRequestFirstTimeContainer
    {
        /// <summary>
        /// Being ulong, this holds up to 64 bits of permission data.
        /// </summary>
        public ulong PermisosPantallas { get; set; }
        public short MultiplesPropiedades { get; set; }
        public MobileServiceUserResp ServiceResp { get; set; }
        public string TokenUsuario { get; set; }
        public string Tabla { get; set; }
    }
    
}
