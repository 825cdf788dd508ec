// Part of the plain stand-in for the sprite UI toolkit: a push button (tap it with Tap()).
public class UIButton : AutoSpriteControlBase
{
}
