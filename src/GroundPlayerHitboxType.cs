/*
 * Defines three player hitbox kinds as a plain enum: HEAD, TOP and DOWN.
 */
using UnityEngine;

public enum GroundPlayerHitboxType { HEAD, TOP, DOWN }
