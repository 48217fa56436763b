/*
 * Passes FinishedRotating up the hierarchy as the ArmFinishedRotating message.
 */
using UnityEngine;

public class HandlerArmController : MonoBehaviour {

    public void FinishedRotating()
    {
        SendMessageUpwards("ArmFinishedRotating");
    }

}
