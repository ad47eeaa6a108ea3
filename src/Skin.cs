/*
 * Declares a Unity component that defines no fields, methods or behaviour.
 */
using UnityEngine;

public class Skin : MonoBehaviour {
}
