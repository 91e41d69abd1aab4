/*
 * Stages of the update shown to the player, plus the LAN or WAN choice.
 */
namespace Soldevio.Resource
{
    public enum UpdateState
    {
        Connecting,
        Uncompress,
        CheckUpdate,
        StartDownApp,
        DownAppUpdating,
        DownAppEnd,
        Updating,
        End,
        NoFreeSpace,
    }

    public enum NetworkType
    {
        LAN,
        WAN,
    }
}
