// Stands in for the 2D Toolkit (tk2d) plug-in: the nine-sliced sprite, a tk2dBaseSprite.
public class tk2dSlicedSprite : tk2dBaseSprite
{
}
