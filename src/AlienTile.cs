/*
 * A Tile subtype that adds no members of its own.
 */
using UnityEngine;

public class AlienTile : Tile {

}
