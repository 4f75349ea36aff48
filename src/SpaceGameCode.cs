/*
 * A CoreLoopBase subtype that adds no members of its own.
 */
using UnityEngine;
using DRANORIX;
using DG.Tweening;

public class SpaceGameCode : CoreLoopBase {
}
