/*
 * Nine pick modes with implicit values, with Disabled at 0 as the default.
 */
using UnityEngine;

public enum AudioPickSubItemMode {
	Disabled, 
	Random, 
	RandomNotSameTwice, 
	Sequence, 
	SequenceWithRandomStart, 
	AllSimultaneously, 
	TwoSimultaneously, 
	StartLoopSequenceWithFirst,
	RandomNotSameTwiceOddsEvens
}
