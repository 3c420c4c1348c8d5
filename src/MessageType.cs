/*
 * Kinds of game message, with explicit numbers that do not follow declaration order.
 */
using UnityEngine;
public enum MessageType
{
    ready = 0, repeat = 5, pause = 1, attack = 2, damage = 3, skin = 8, win = 4, roundstart = 6, game = 7
}
