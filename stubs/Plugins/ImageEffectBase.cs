// Stand-in for Unity's Standard Assets ImageEffectBase: the base of image effects, giving them the
// material they draw with (made on first use). Written from the game's calls only.
using UnityEngine;

public class ImageEffectBase : MonoBehaviour
{
    Material effectMaterial;

    public Material material
    {
        get
        {
            if (effectMaterial == null) effectMaterial = new Material();
            return effectMaterial;
        }
    }
}
