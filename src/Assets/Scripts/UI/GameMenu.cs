/*
 * Only holds a serialized menu GameObject reference and defines no behaviour.
 */
using Mirror;
using UnityEngine;

public class GameMenu : MonoBehaviour
{
    [SerializeField] private GameObject gameMenu = null;
}
