/*
 * Destroys this object in the first frame that finds no child transforms left.
 */
using UnityEngine;

public class CFX_AutodestructWhenNoChildren : MonoBehaviour
{
    /// <summary>
    /// 子要素が無い場合に親要素ごと破壊する。
    /// </summary>
    void Update ()
    {
        if (transform.GetChildCount() == 0)
        {
            Destroy(gameObject);
        }
    }
}
