/*
 * Declares a callback type with no arguments or result.
 */
using UnityEngine;

public delegate void UserChannelDidConfirmed ();
