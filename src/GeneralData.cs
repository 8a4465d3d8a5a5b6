/*
 * Shared static stack of scene names that Back buttons pop.
 */
using System.Collections;
using System.Collections.Generic;

public class GeneralData {
	public static Stack Scenes;
}
