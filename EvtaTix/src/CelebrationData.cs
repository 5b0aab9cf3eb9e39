/*
 * Holds the settings for one celebration text: the word or, when Use2Words is set, two words, with
 * font size, kerning, spacing, layout, distortion, curve, animation and offset values for each.
 * Every setting for the second word is a parallel field ending in 2, and font size, kerning and
 * master offsets also have Landscape variants alongside the portrait ones. One constructor copies
 * another instance under a new ID, replacing empty words and null curves. Another fills defaults
 * for a given ID, and the parameterless one passes an empty ID to it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Serializable lets Unity save and show this plain class when it is a field of a serialized
/// object.
/// </summary>
[Serializable]
public class CelebrationData
{
    public string ID;
    public bool Use2Words;
    public string Word;
    public string Word2;
    public float FontSize;
    public float FontSize2;
    public float FontSizeLandscape;
    public float FontSize2Landscape;
    public float FontKern;
    public float FontKern2;
    public float FontKernLandscape;
    public float FontKern2Landscape;
    public bool UniversalSpacing;
    public bool UniversalSpacing2;
    public List<float> Spacings;
    public List<float> Spacings2;
    public LetterLayoutType LayoutType;
    public LetterLayoutType LayoutType2;

    public float DistortionAmount;
    public float DistortionAmount2;
    public AnimationCurve Curve;
    public AnimationCurve Curve2;
    public float CurveAmount;
    public float CurveAmount2;

    public LetterAnimations Animations;
    public LetterAnimations Animations2;
    public int AnimationID;
    public int AnimationID2;
    public List<float> AnimationDelays;
    public List<float> AnimationDelays2;
    public bool AnimateWord;
    public bool AnimateWord2;

    //Master Offset
	public float MasterOffsetX;
	public float MasterOffsetX2;
	public float MasterOffsetXLandscape;
	public float MasterOffsetX2Landscape;
	public float MasterOffsetY;
	public float MasterOffsetY2;
	public float MasterOffsetYLandscape;
	public float MasterOffsetY2Landscape;

    /// <summary>
    /// Copies every field from data except the ID. A null data throws on its first field read.
    /// </summary>
    public CelebrationData(CelebrationData data, string id)
    {
        ID = id;
        Use2Words = data.Use2Words;
        Word = data.Word;
        // A null or empty word becomes "test", the same placeholder the defaults constructor uses.
        if (string.IsNullOrEmpty(Word))
            Word = "test";

        Word2 = data.Word2;
        if (string.IsNullOrEmpty(Word2))
            Word2 = "test";

        FontSize = data.FontSize;
        FontSize2 = data.FontSize2;
        FontSizeLandscape = data.FontSizeLandscape;
        FontSize2Landscape = data.FontSize2Landscape;
        FontKern = data.FontKern;
        FontKern2 = data.FontKern2;
        FontKernLandscape = data.FontKernLandscape;
        FontKern2Landscape = data.FontKern2Landscape;
        UniversalSpacing = data.UniversalSpacing;
        UniversalSpacing2 = data.UniversalSpacing2;
        // Lists and curves are reference types and are assigned, not cloned. The copy and data
        // therefore share the same Spacings, AnimationDelays and AnimationCurve objects, so an
        // edit through one shows in the other. Null lists are kept as null, unlike words and
        // curves.
        Spacings = data.Spacings;
        Spacings2 = data.Spacings2;
        LayoutType = data.LayoutType;
        LayoutType2 = data.LayoutType2;

        DistortionAmount = data.DistortionAmount;
        DistortionAmount2 = data.DistortionAmount2;
        Curve = data.Curve;
        // A null curve becomes an ease-in-out curve from (0,0) to (1,1), matching the curve the
        // defaults constructor creates.
        if (Curve == null)
            Curve = AnimationCurve.EaseInOut(0, 0, 1, 1);
        Curve2 = data.Curve2;
        if (Curve2 == null)
            Curve2 = AnimationCurve.EaseInOut(0, 0, 1, 1);
        CurveAmount = data.CurveAmount;
        CurveAmount2 = data.CurveAmount2;

        Animations = data.Animations;
        Animations2 = data.Animations2;
        AnimationID = data.AnimationID;
        AnimationID2 = data.AnimationID2;
        AnimationDelays = data.AnimationDelays;
        AnimationDelays2 = data.AnimationDelays2;
        AnimateWord = data.AnimateWord;
        AnimateWord2 = data.AnimateWord2;

		// Both portrait and landscape offsets are copied, so the copy keeps its placement in
		// either orientation.
		MasterOffsetX = data.MasterOffsetX;
		MasterOffsetX2 = data.MasterOffsetX2;
		MasterOffsetY = data.MasterOffsetY;
		MasterOffsetY2 = data.MasterOffsetY2;
		MasterOffsetXLandscape = data.MasterOffsetXLandscape;
		MasterOffsetX2Landscape = data.MasterOffsetX2Landscape;
		MasterOffsetYLandscape = data.MasterOffsetYLandscape;
		MasterOffsetY2Landscape = data.MasterOffsetY2Landscape;
    }

    /// <summary>
    /// Defaults: a single word "test", font size 22 and zero kerning in every orientation,
    /// universal spacing, staircase layout, and no distortion. It also sets curve amount 1, no
    /// animations, empty spacing and delay lists, and zero offsets. Each instance gets its own new
    /// lists and curves.
    /// </summary>
    public CelebrationData(string id)
    {
        ID = id;
        Use2Words = false;
        Word = "test";
        Word2 = "test";
        FontSize = 22;
        FontSize2 = 22;
        FontSizeLandscape = 22;
        FontSize2Landscape = 22;
        FontKern = 0;
        FontKern2 = 0;
        FontKernLandscape = 0;
        FontKern2Landscape = 0;
        UniversalSpacing = true;
        UniversalSpacing2 = true;
        Spacings = new List<float>();
        Spacings2 = new List<float>();
        LayoutType = LetterLayoutType.STAIRCASE;
        LayoutType2 = LetterLayoutType.STAIRCASE;

        DistortionAmount = 0;
        DistortionAmount2 = 0;
        Curve = AnimationCurve.EaseInOut(0, 0, 1, 1);
        Curve2 = AnimationCurve.EaseInOut(0, 0, 1, 1);
        CurveAmount = 1;
        CurveAmount2 = 1;

        Animations = LetterAnimations.None;
        Animations2 = LetterAnimations.None;
        AnimationID = 0;
        AnimationID2 = 0;
        AnimationDelays = new List<float>();
        AnimationDelays2 = new List<float>();
        AnimateWord = true;
        AnimateWord2 = true;

		MasterOffsetX = 0f;
		MasterOffsetY = 0f;
		MasterOffsetX2 = 0f;
		MasterOffsetY2 = 0f;

		MasterOffsetXLandscape = 0f;
		MasterOffsetX2Landscape = 0f;
		MasterOffsetYLandscape = 0f;
		MasterOffsetY2Landscape = 0f;
    }

    /// <summary>
    /// Gives the same defaults as the id constructor, with an empty ID.
    /// </summary>
    public CelebrationData() : this(string.Empty)
    {
    }
}
