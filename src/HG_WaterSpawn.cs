using UnityEngine;

//
//  Water Spawner, объект появляет жидкость в игре
//

public class HG_WaterSpawn : MonoBehaviour
{
    /// <summary>
    /// Start force, in 2D, for spawned liquid.
    /// </summary>
    public Vector2 startForce;
}
