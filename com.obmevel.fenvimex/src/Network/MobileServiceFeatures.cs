using System;

namespace com.obmevel.fenvimex.Network
{
// Diseñado para deshabilitar el aviso de dispersión de declaración de miembro para métodos privados
#pragma warning disable 3005

    /// <summary>
    /// Mobile Service Features to be used when constructing Telemetry information
    /// </summary>
    [Flags]
    public enum MobileServiceFeatures
    {
        /// <summary>
        /// Each value is a distinct power of two and carries a two-letter code. Combine them with
        /// |, for example TypedTable | Offline = 0x81.
        /// </summary>
        [EnumValue("TT")]
        TypedTable = 0x01,
        [EnumValue("TU")]
        UntypedTable = 0x02,
        [EnumValue("AT")]
        TypedApiCall = 0x04,
        [EnumValue("AJ")]
        JsonApiCall = 0x08,
        [EnumValue("AG")]
        GenericApiCall = 0x10,
        [EnumValue("QS")]
        AdditionalQueryParameters = 0x20,
        [EnumValue("TC")]
        TableCollection = 0x40,
        [EnumValue("OL")]
        Offline = 0x80,
        [EnumValue("LH")]
        ReadWithLinkHeader = 0x0100,

        /// <summary>
        /// Because None is zero, HasFlag(None) is always true. Test for it with == instead.
        /// </summary>
        None = 0x00
    }

    /// <summary>
    /// Describes the well-known system properties used by Azure Mobile Apps that might need special handling
    /// at the platform level
    /// </summary>
    [Flags]
    public enum MobileServiceSystemProperties
    {
        /// <summary>
        /// No system properties
        /// </summary>
        None = 0x00,

        /// <summary>
        /// Creation time for an entity
        /// </summary>
        CreatedAt = 0x01,

        /// <summary>
        /// Last update time for an entity
        /// </summary>
        UpdatedAt = 0x02,

        /// <summary>
        /// Version number or token for an entity
        /// </summary>
        Version = 0x04,

        /// <summary>
        /// Soft-delete flag for an entity
        /// </summary>
        Deleted = 0x08,

        /// <summary>
        /// All system properties
        /// </summary>
        All = 0xFFFF,
    }
}
