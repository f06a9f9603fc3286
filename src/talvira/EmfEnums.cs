/*
 * GDI constant sets as EMF records carry them: stock-object indices, arc directions, region
 * combine modes, brush styles, pen dash, end-cap and join values, and text-alignment flags.
 */
using System;

namespace talvira
{
	internal enum ResourceKey
	{
		DefaultBrush = 0,
		DefaultPen = 7,
		DefaultFont = 13
	}

	internal enum ArcDirection
	{
		CounterClockwise = 1,
		Clockwise = 2
	}

	internal enum ClipMode
	{
		And = 1,
		Or = 2,
		Xor = 3,
		Diff = 4,
		None2 = 5
	}

	internal enum BrushStyle : uint
	{
		Solid = 0,
		Null = 1,
		Hatched = 2,
		Pattern = 3,
		DibPattern = 5,
		DibPatternPt = 6
	}

	internal enum DashStyleKind
	{
		Solid = 0,
		Dash = 1,
		Dot = 2,
		DashDot = 3,
		DashDotDot = 4,
		Null = 5,
		InsideFrame = 6
	}

	internal enum PenEndKind
	{
		Round = 0,
		Square = 0x100,
		Flat = 0x200
	}

	internal enum PenStyleKind
	{
		Round = 0,
		Bevel = 0x1000,
		Miter = 0x2000
	}

	[Flags]
	internal enum TextFlags
	{
		ᜀ = 0x2,
		ᜁ = 0x4,
		ᜂ = 0x10,
		ᜅ = 0x80
	}

	[Flags]
	internal enum GradientFlags
	{
		ᜀ = 0x1,
		ᜁ = 0x2,
		ᜂ = 0x4,
		ᜃ = 0x8,
		ᜄ = 0x40
	}

	internal enum ImageKind
	{
		ᜀ = 0,
		ᜁ = 1,
		ᜂ = 2
	}

	internal enum RegionKind
	{
		ᜀ = 0x10000000,
		ᜁ = 0x10000001,
		ᜂ = 0x10000002,
		ᜃ = 0x10000003
	}
}

/// <summary>
/// Declared in the global namespace. Center (6) contains the Right bit (2) and Baseline (24)
/// contains Bottom (8), so test against the wider value first.
/// </summary>
[Flags]
internal enum BrushRecord
{
	UpdateCP = 1,
	Right = 2,
	Center = 6,
	Bottom = 8,
	Baseline = 24,
	RtlReading = 256
}
