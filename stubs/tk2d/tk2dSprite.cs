// Stands in for the 2D Toolkit (tk2d) plug-in: the plain sprite, a tk2dBaseSprite.
public class tk2dSprite : tk2dBaseSprite
{
}
