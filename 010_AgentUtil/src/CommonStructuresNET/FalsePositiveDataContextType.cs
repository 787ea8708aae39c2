/*
 * Labels where false-positive data came from; Undefined, value zero, is the default.
 */
using System.Windows.Forms;

namespace CommonStructuresNET
{
    public enum FalsePositiveDataContextType
    {
        Undefined,
        PrintJob,
        FileUpload,
    }
}
