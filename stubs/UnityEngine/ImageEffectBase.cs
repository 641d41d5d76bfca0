// Stand-in for ImageEffectBase, the base class of Unity's standard-assets image effects (outside
// code, the base of ColorEffect): it makes the material the effect sets.
using UnityEngine;

public class ImageEffectBase : MonoBehaviour
{
    Material effectMaterial;

    protected Material material
    {
        get
        {
            if (effectMaterial == null)
            {
                effectMaterial = new Material((Shader)null);
            }
            return effectMaterial;
        }
    }
}
