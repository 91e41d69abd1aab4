namespace Soldevio.Core
{
    /// <summary>
    /// Model pool kinds; GameModelPool gives each its path format.
    /// </summary>
    public enum _enmPoolType
    {
        SPRITE,
        EFFECT,
        PREFAB,
        EPREFAB,
    }
}
