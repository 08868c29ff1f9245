/*
 * Keeps a block within GameManager's map bounds and reports its destruction once. Each frame, X
 * and Z past a bound by more than 0.1 snap onto that bound, leaving Y alone. Any trigger contact
 * destroys it; isDestroyed ensures aBlockDestroyed runs only once per block.
 */
using UnityEngine;

public class Block : MonoBehaviour
{
    private bool isDestroyed;

   

    private void Update()
    {
        // The 0.1 margin tolerates slight overshoot: with max X 5, x 5.05 stays and x 5.2 becomes
        // 5.
        if (transform.position.x >= GameManager.instance.mapDimensionMaxX+0.1f)
        {
            transform.position = new Vector3(GameManager.instance.mapDimensionMaxX, transform.position.y, transform.position.z);

        }
        else if (transform.position.x <= GameManager.instance.mapDimensionMinX-0.1f)
        {
            transform.position = new Vector3(GameManager.instance.mapDimensionMinX, transform.position.y, transform.position.z);

        }


        if (transform.position.z >= GameManager.instance.mapDimensionMaxZ+0.1f)
        {
            transform.position = new Vector3(transform.position.x, transform.position.y, GameManager.instance.mapDimensionMaxZ);

        }
        else if (transform.position.z <= GameManager.instance.mapDimensionMinZ-0.1f)
        {
            transform.position = new Vector3(transform.position.x, transform.position.y, GameManager.instance.mapDimensionMinZ);

        }
    }

    private void OnTriggerEnter(Collider other)
    {
        destroyBlock();
    }

    public void destroyBlock()
    {
        if (!isDestroyed)
        {
            isDestroyed = true;
            GameManager.instance.aBlockDestroyed(this);
        }
    }

}
