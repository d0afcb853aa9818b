/*
 * Holds one shared static callback that the roulette spin buttons invoke, after a null check, to
 * grant a spin.
 */
using System;

namespace DB.GUI {
	public class RouletteAction {
		public static Action allowSpin;
	}
}
