// Stand-in for the IMAPI2 COM interop declarations (IMAPI2.Interop) that the archive client names.
// Declarations only: the client creates no IMAPI2 COM object; its ISO images are written by DiscUtils.
using System;

namespace IMAPI2.Interop
{
    [Flags]
    public enum FsiFileSystems
    {
        FsiFileSystemISO9660 = 1,
        FsiFileSystemJoliet = 2,
        FsiFileSystemUDF = 4
    }

    public enum IMAPI_MEDIA_PHYSICAL_TYPE
    {
        IMAPI_MEDIA_TYPE_DISK = 0x12
    }

    public delegate void DiscFormat2Data_EventsHandler(object sender, object args);

    public interface IProgressItem
    {
        string Description { get; }
    }

    public interface IFileSystemImage
    {
        FsiFileSystems FileSystemsToCreate { get; set; }
        string VolumeName { get; set; }
        void ChooseImageDefaultsForMediaType(IMAPI_MEDIA_PHYSICAL_TYPE value);
    }
}
