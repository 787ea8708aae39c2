/*
 * Holds a fixed set of named Guid values for I/O events on devices, media and volumes, so other
 * code can compare an event identifier against a readable name instead of a literal. Guid equality
 * is by value, so an identifier matches a field whenever their 128 bits are the same.
 */
using System;
namespace FileShadow
{
    /// <summary>
    /// Every field is an instance field, so a caller must create a GUIDs object to read them, and
    /// each new object parses all of the strings again when it is built.
    /// </summary>
    class GUIDs
    {
        /// <summary>
        /// The braced string form is a layout that the Guid string constructor accepts, and its hex
        /// digits are read without regard to case.
        /// </summary>
        internal Guid GUID_IO_CDROM_EXCLUSIVE_LOCK = new Guid("{bc56c139-7a10-47ee-a294-4c6a38f0149a}");
        internal Guid GUID_IO_CDROM_EXCLUSIVE_UNLOCK = new Guid("{a3b6d27d-5e35-4885-81e5-ee18c00ed779}");
        internal Guid GUID_IO_DEVICE_BECOMING_READY = new Guid("{d07433f0-a98e-11d2-917a-00a0c9068ff3}");
        internal Guid GUID_IO_DEVICE_EXTERNAL_REQUEST = new Guid("{d07433d0-a98e-11d2-917a-00a0c9068ff3}");
        internal Guid GUID_IO_MEDIA_ARRIVAL = new Guid("{d07433c0-a98e-11d2-917a-00a0c9068ff3}");
        internal Guid GUID_IO_MEDIA_EJECT_REQUEST = new Guid("{d07433d1-a98e-11d2-917a-00a0c9068ff3}");
        internal Guid GUID_IO_MEDIA_REMOVAL = new Guid("{d07433c1-a98e-11d2-917a-00a0c9068ff3}");
        internal Guid GUID_IO_VOLUME_CHANGE = new Guid("{7373654a-812a-11d0-bec7-08002be2092f}");
        internal Guid GUID_IO_VOLUME_CHANGE_SIZE = new Guid("{3a1625be-ad03-49f1-8ef8-6bbac182d1fd}");
        internal Guid GUID_IO_VOLUME_DISMOUNT = new Guid("{d16a55e8-1059-11d2-8ffd-00a0c9a06d32}");
        internal Guid GUID_IO_VOLUME_DISMOUNT_FAILED = new Guid("{e3c5b178-105d-11d2-8ffd-00a0c9a06d32}");
        internal Guid GUID_IO_VOLUME_FVE_STATUS_CHANGE = new Guid("{062998b2-ee1f-4b6a-b857-e76cbbe9a6da}");
        internal Guid GUID_IO_VOLUME_LOCK = new Guid("{50708874-c9af-11d1-8fef-00a0c9a06d32}");
        internal Guid GUID_IO_VOLUME_LOCK_FAILED = new Guid("{ae2eed10-0ba8-11d2-8ffb-00a0c9a06d32}");
        internal Guid GUID_IO_VOLUME_MOUNT = new Guid("{b5804878-1a96-11d2-8ffd-00a0c9a06d32}");
        internal Guid GUID_IO_VOLUME_NAME_CHANGE = new Guid("{2de97f83-4c06-11d2-a532-00609713055a}");
        internal Guid GUID_IO_VOLUME_NEED_CHKDSK = new Guid("{799a0960-0a0b-4e03-ad88-2fa7c6ce748a}");
        internal Guid GUID_IO_VOLUME_PHYSICAL_CONFIGURATION_CHANGE = new Guid("{2de97f84-4c06-11d2-a532-00609713055a}");
        internal Guid GUID_IO_VOLUME_PREPARING_EJECT = new Guid("{c79eb16e-0dac-4e7a-a86c-b25ceeaa88f6}");
        internal Guid GUID_IO_VOLUME_UNIQUE_ID_CHANGE = new Guid("{af39da42-6622-41f5-970b-139d092fa3d9}");
        internal Guid GUID_IO_VOLUME_UNLOCK = new Guid("{9a8c3d68-d0cb-11d1-8fef-00a0c9a06d32}");
        /// <summary>
        /// No field depends on another, so their order carries no meaning.
        /// </summary>
        internal Guid GUID_IO_VOLUME_WEARING_OUT = new Guid("{873113ca-1486-4508-82ac-c3b2e5297aaa}");
    }
}
