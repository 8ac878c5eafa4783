using UnityEngine;

public class LodScript : MonoBehaviour
{
    // The model's meshes, from near to far.
    public Mesh[] Lods;
}
