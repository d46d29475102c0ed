/*
 * Lets the stand-in host reach the game stand-in's own parts (the player's clicks, the frame).
 */
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Host")]
