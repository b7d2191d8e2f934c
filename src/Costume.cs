/*
 * Serializable bundle of an Animator with two costume behaviour flags.
 */
using UnityEngine;
using System;
using TabTale;

[System.Serializable]
public class Costume
{
	public Animator animator;
	public bool replacesHero;
	public bool hasAllAnimations;
}
