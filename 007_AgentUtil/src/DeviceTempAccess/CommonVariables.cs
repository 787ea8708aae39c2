/*
 * Declares CommonVariables, an internal class in DeviceTempAccess that has no members.
 */
using System.Windows;
using System.Timers;

namespace DeviceTempAccess
{
    class CommonVariables
    {
    }
}
