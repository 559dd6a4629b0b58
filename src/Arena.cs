/*
 * Declares an Arena class that has no fields, methods or behaviour.
 */
using UnityEngine;
using UnityEngine.UI;



public class Arena {



}
