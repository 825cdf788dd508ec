// Part of the plain stand-in for the sprite UI toolkit: input callback of a control.
public delegate void EZInputDelegate(ref POINTER_INFO ptr);
