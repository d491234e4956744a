/*
 * A Graphic that builds an empty mesh, so it draws nothing but can still receive raycasts.
 */
using UnityEngine.UI;

public class Empty4Raycast : MaskableGraphic
{
    protected Empty4Raycast()
    {
        useLegacyMeshGeneration = false;
    }

    protected override void OnPopulateMesh(VertexHelper toFill)
    {
        toFill.Clear();
    }
}
