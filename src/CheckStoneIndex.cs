/*
 * Component that stores a single public integer index for other scripts to read.
 */
using UnityEngine;

public class CheckStoneIndex : MonoBehaviour
{

    //对应于第几炮塔
    public int index;
}
