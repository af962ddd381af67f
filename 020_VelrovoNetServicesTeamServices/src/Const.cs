/*
 * Holds a single static string, LogTag, with the value "TeamService".
 */
namespace Velrovo.Net.Services.TeamServices
{
    static class Const
    {
        public static string LogTag = "TeamService";
    }
}
