/// <summary>
/// Read by CMeshCombiner from each MeshFilter's object: meshes of one group are merged; a negative
/// group is never merged with another mesh.
/// </summary>
public interface IMeshCombinerParams
{
    int GetCombinerGroup();
}
