/*
 * Collects the int result codes shared across the program, along with two static fields. 0 means
 * success and the negative codes are general client-side failures. 26 and 74 cover cryptographic
 * failures, and 131 and 132 cover reading an internal key and IV. The 2000 block holds server-side
 * and validation results. The values fit the int CodigoError of RespuestaBasica and the Code of
 * MobileServiceUserResp.
 */
namespace com.obmevel.SharedElementsNetCore.Global
{
    public class GlobalConstants
    {
        public const int OK = 0;
        public const int GENERAL_ERROR = -1;
        public const int NO_DATA_FOUND = -2;
        public const int ERROR_CANNOT_GET_CONDO_DATA = -3;
        public const int ERROR_CANNOT_BACKENDMOBILEMANAGER_IS_NULL = -4;

        // Chilkat-related
        public const int ERROR_CHILKAT_CRYPTO = 26;
        public const int ERROR_INVALID_HASH_VALUE_RETURNED = 74;

        // MainForm errors
        public const int MAINFORM_ERROR_CANNOT_READ_INTERNAL_KEY = 131;
        public const int MAINFORM_ERROR_CANNOT_READ_INTERNAL_IV = 132;

        // Server side (WebAPI) errors
        public const int EXCEPTION_AT_SERVER_SIDE = 2000;
        public const int DEVICE_DOESNOT_HAVE_ACCESS_TO_FRACC = 2001;
        public const int TOO_MANY_ROWS_RETURNED = 2002;
        public const int QR_CODE_NOT_FOUND_FOR_THE_GIVEN_FRACC = 2003;
        public const int QR_CODE_FOUND_MULTIPLE_TIMES = 2004;
        public const int QR_CODE_UNDETERMINED_STATUS = 2005;
        public const int NO_INTERNET_DETECTED = 2006;
        public const int SERVER_CONNECTION_FAILURE = 2007;
        public const int SERVER_CONNECTION_TIMEOUT = 2008;
        public const int QR_CODE_VIGENTE = 2009;
        public const int QR_CODE_VENCIDO = 2010;
        public const int QR_CODE_BORRADO = 2011;
        public const int QR_CODE_INACTIVO = 2012;
        public const int QR_CODE_FUERA_HORARIO = 2013;
        public const int QR_CODE_USADO = 2014;
        public const int INVALID_ENCRYPTED_VALUE = 2015;
        public const int SERVER_CANNOT_CALL_REST_FUNCTION = 2016;
        public const int DEVICE_IS_NO_LONGER_AUTHORIZED = 2017;
        public const int INVALID_TOKEN_AGAINST_TOKEN_ENCRYPTED = 2018;
        public const int ERROR_CANT_SAVE_PHOTO = 2019;
        public const int ERROR_CANT_SAVE_DATA = 2020;
        public const int CANNOT_ENCRYPT_VAL_VALUE = 2021;
        public const int INVALID_TABLE_VALUE = 2022;
        public const int ERROR_CANT_DELETE_DATA = 2023;
        public const int MAXIMUM_NUMBER_ACTIVE_RECORDS_REACHED = 2024;
        public const int INVALID_INPUT_PARAMETER = 2025;
        public const int ANDROID_APP_NEEDS_UPDATE = 2026;
        public const int ANDROID_VERSION_NOT_SUPPORTED = 2027;
        public const int INVALID_PASSWORD = 2028;
        public const int NO_GEOLOCATION_SUPPORTED = 2029;
        public const int NO_GEOLOCATION_PERMISSION = 2030;
        public const int MOCK_GEOLOCATION_PROVIDED = 2031;
        public const int CANNOT_ENCRYPT_VALIDATON_CODE = 2032;
        public const int CANNOT_ASSIGN_VALID_PASSWORD_TO_DEVICE = 2033;
        public const int DEVICE_ID_NOT_PREREGISTERED = 2034;
        public const int DEVICE_ID_PREREGISTRATION_IS_NOT_PENDING = 2035;
        public const int CANNOT_CREATE_DUMMY_PREREGISTRY_FOR_GOOGLE = 2036;
        public const int DEVICE_ID_PREREGISTRATION_HAS_NO_CONDOS = 2037;
        public const int CANNOT_REGISTER_DEVICE = 2038;
        public const int NO_GEOLOCATION_ENABLED = 2039;
        public const int CANNOT_REGISTER_QR_ENTRANCE = 2040;
        public const int INVALID_LICENCE_PLATES = 2041;
        public const int INVALID_NUM_TARJETON = 2042;
        public const int INVALID_CLAVE_CASA = 2043;
        public const int INVALID_VEHICLE_BRAND = 2044;
        public const int INVALID_VEHICLE_COLOR = 2045;
        public const int INVALID_NUM_CAJON = 2046;
        public const int INVALID_ADDITIONAL_DETAILS = 2047;
        public const int CANT_GET_LOCAL_TIME = 2048;
        public const int ERROR_CANT_DECRYPT_DB_CONNECTION_VALUES = 2049;
        public const int LOGON_FORM_ERROR_CANNOT_INITIALIZE_STARTUP_OBJECT = 2050;
        public const int CANNOT_GET_PROPERTIES_LIST = 2051;
        public const int INVALID_TIPO_ACCESO = 2052;
        public const int DEVICE_VALIDATION_CODE_IS_INVALID = 2053;
        /// <summary>
        /// Static and created once when the class is first used, so every caller in the process
        /// sees the same instance.
        /// </summary>
        public static object createIconFileObj = new object();

        /// <summary>
        /// Unlike the const codes above, this is a mutable static field. Code that uses it reads
        /// its current value at run time rather than having the value compiled in, and any code can
        /// reassign it.
        /// </summary>
        public static int REFERENCIA_NO_IDENTIFICADO = 98765421;          
    }
}
