namespace BitlockerMgmt
{
    // Codes of Win32_EncryptableVolume, as Windows documents them.

    /// <summary>GetLockStatus.</summary>
    enum LockStatusEnum
    {
        Unlocked = 0,
        Locked = 1
    }

    /// <summary>GetLockStatus, as DriveInformation keeps it.</summary>
    enum BitlockerLockStatus
    {
        Unlocked = 0,
        Locked = 1
    }

    /// <summary>GetConversionStatus, ConversionStatus.</summary>
    enum BitlockerConversionStatus
    {
        FullyDecrypted = 0,
        FullyEncrypted = 1,
        EncryptionInProgress = 2,
        DecryptionInProgress = 3,
        EncryptionPaused = 4,
        DecryptionPaused = 5
    }

    /// <summary>GetConversionStatus, WipingStatus.</summary>
    enum BitlockerWipingStatus
    {
        FullyNotWiped = 0,
        FullyWiped = 1,
        WipingInProgress = 2,
        WipingPaused = 3
    }

    /// <summary>GetEncryptionMethod, EncryptionFlags.</summary>
    enum BitlockerPhysicalDriveEncryptionFlags
    {
        None = 0
    }

    /// <summary>GetProtectionStatus.</summary>
    enum BitlockerProtectionStatus
    {
        ProtectionOff = 0,
        ProtectionOn = 1,
        ProtectionUnknown = 2
    }

    /// <summary>GetVersion.</summary>
    enum BitlockerVersion
    {
        None = 0
    }

    /// <summary>VolumeType; UnDefined until the volume is read.</summary>
    enum BitlockerVolumeType
    {
        UnDefined = -1,
        OperatingSystemVolume = 0,
        FixedDataVolume = 1,
        PortableDataVolume = 2
    }
}
