// Stand-in for ImageEffectBase, the base class of Unity's standard-assets image effects (outside
// code, the base of ColorEffect): it holds the effect's shader and makes the material it sets.
using UnityEngine;

public class ImageEffectBase : MonoBehaviour
{
    public Shader shader;
    Material effectMaterial;

    protected Material material
    {
        get
        {
            if (effectMaterial == null)
            {
                effectMaterial = new Material(shader);
            }
            return effectMaterial;
        }
    }
}
