/// <summary>
/// Layers and distances shared by the editor's scripts.
/// </summary>
public static class SE_PubDef
{
    public const int defaultLayer = 0;
    public const int editLayer = 8;
    public const int terrainLayer = 9;
    public const int EditLayerMask = 1 << editLayer;
    public const int terrainLayerMask = 1 << terrainLayer;
    public const float raycastDistance = 1000f;
}
