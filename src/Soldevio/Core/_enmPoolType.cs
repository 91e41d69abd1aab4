namespace Soldevio.Core
{
    /// <summary>
    /// Model pool kinds; NNhhGameModelPool gives each its path format.
    /// </summary>
    public enum _enmPoolType
    {
        SPRITE,
        EFFECT,
        PREFAB,
        EPREFAB,
    }
}
