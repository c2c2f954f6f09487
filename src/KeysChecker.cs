/*
 * Holds only an inspector-set string array named booksList, with no behaviour.
 */
using UnityEngine;

public class KeysChecker : MonoBehaviour {

    public string[] booksList;
}
