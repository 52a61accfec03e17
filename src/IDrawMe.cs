/*
 * Contract for objects that draw themselves inside a rectangle at a font size.
 */
using UnityEngine;

public interface IDrawMe
{
	void Display(Rect boundingBox, int fontSize);
}
