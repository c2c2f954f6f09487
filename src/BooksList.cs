/*
 * Holds only a book name array that is set in the inspector, with no logic.
 */
using UnityEngine;

public class BooksList : MonoBehaviour
{
    public string[] booksList;
}
