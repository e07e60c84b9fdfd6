/*
 * Base stage whose web-packet handler reads the id and returns false.
 */
using UnityEngine;

public class StageBase : MonoBehaviour
{
    public virtual bool DispatchWebPacket(WebPacket pak)
    {
        int id = pak.GetInt("id");

        return false;
    }
}
