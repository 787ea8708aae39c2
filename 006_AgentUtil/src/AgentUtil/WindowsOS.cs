/*
 * Numbers Windows releases from Unknown_OS at zero through Windows_10 at 16, with client and
 * server editions interleaved in one gapless sequence.
 */
namespace AgentUtil
{
    public enum WindowsOS
    {
        Unknown_OS = 0,
        Windows_2000 = 1,
        Windows_XP = 2,
        Windows_XP_64Bit_Edition = 3,
        Windows_Server_2003 = 4,
        Windows_Server_2003_R2 = 5,
        Windows_Vista = 6,
        Windows_Server_2008 = 7,
        Windows_Server_2008_R2 = 8,
        Windows_7 = 9,
        Windows_Server_2012 = 10,
        Windows_8 = 11,
        Windows_Server_2012_R2 = 12,
        Windows_8_1 = 13,
        Windows_Server_2016 = 14,
        Windows_Server_2019 = 15,
        Windows_10 = 16
    }
}
