/*
 * Holds scene references to the Field and CameraMgr, which map loading enables once all players
 * are ready.
 */
using UnityEngine;

public class FieldHelper : MonoBehaviour {

    public Field field;
    public CameraMgr cameramgr;
}
