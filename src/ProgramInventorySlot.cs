/*
 * A slot that only stores the program object currently in it; null means empty, which is how
 * ProgramInventory checks it.
 */
using UnityEngine;

public class ProgramInventorySlot : MonoBehaviour
{
    protected GameObject _program;
    public GameObject program
    {
        get
        {
            return _program;
        }
        set
        {
            _program = value;
        }
    }
}
