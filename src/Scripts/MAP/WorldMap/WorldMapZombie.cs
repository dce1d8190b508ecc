using UnityEngine;
using System.Collections;

// The zombie camp that the world map raises over a selected zombie sector, in place of the buildings of a human one.
public class WorldMapZombie : MonoBehaviour
{
}
