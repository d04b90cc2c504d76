/*
 * Declares a persistent singleton type with no members of its own.
 */
using UnityEngine;

public class PlayerProfileManager : SingletonPersistent<PlayerProfileManager> {}
