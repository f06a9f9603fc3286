/*
 * Routes each enhanced-metafile record to a handler on PathRenderer, chosen by its record type.
 * When the context's actions ask for text only, the only records acted on are world-transform
 * records and text-output records, and text goes to ReadEmbeddedData instead of PaintText.
 * Otherwise one large switch picks the handler. Some handlers get a managed copy of the record
 * from ReadNativeBytes, others the raw pointer, and region records get both. Every path, including
 * a thrown exception, returns true, so a bad or unknown record never stops playback.
 */
using System;
using System.Drawing.Imaging;

namespace talvira
{
	internal partial class PathRenderer : GraphicsHandleBase
	{
		/// <summary>
		/// The parameters and bool result have the shape of Graphics.EnumerateMetafileProc, where
		/// returning true asks for the next record. Only recordType, dataSize and data are read
		/// here.
		/// </summary>
		private bool PlayRecord(EmfPlusRecordType recordType, int flags, int dataSize, IntPtr data, PlayRecordCallback callbackData)
		{
			// The default is false, so a missing context or a null Actions() result gives full
			// rendering rather than text-only handling.
			bool textOnly = false;
			if (this.context != null && this.context.Actions() != null)
			{
				textOnly = this.context.Actions().TextOnly;
			}
			try
			{
				// In text-only mode every other record type, including object creation and
				// clipping, falls through the switch and is ignored.
				if (textOnly)
				{
					switch (recordType)
					{
					// These two transform cases call the same handlers as the full switch below.
					// This keeps the world-transform state changing record by record even when
					// drawing is skipped.
					case EmfPlusRecordType.EmfSetWorldTransform:
						this.ApplyWorldTransform(data);
						break;
					case EmfPlusRecordType.EmfModifyWorldTransform:
						this.PlayWorldTransform(data);
						break;
					// The bool tells the handler which variant it has: false for the ANSI record
					// (A), true for the wide-character record (W). The same convention is used for
					// PaintText below.
					case EmfPlusRecordType.EmfExtTextOutA:
						this.ReadEmbeddedData(data, false);
						break;
					case EmfPlusRecordType.EmfExtTextOutW:
						this.ReadEmbeddedData(data, true);
						break;
					}
					// Returning here skips the full switch, so text is read but never painted in
					// this mode.
					return true;
				}
				switch (recordType)
				{
				case EmfPlusRecordType.EmfHeader:
					// The header handler gets a managed copy of exactly dataSize bytes rather than
					// the pointer.
					this.PlayHeader(this.ReadNativeBytes(data, dataSize));
					break;
				case EmfPlusRecordType.EmfPolyBezier:
					this.PlayPolyBezier(data);
					break;
				case EmfPlusRecordType.EmfPolygon:
					this.RenderPolygon(data);
					break;
				case EmfPlusRecordType.EmfPolyline:
					this.PlayPolyline(data);
					break;
				case EmfPlusRecordType.EmfPolyBezierTo:
					this.PlayPolyBezierTo(data);
					break;
				case EmfPlusRecordType.EmfPolyLineTo:
					this.PlayPolylineTo(data);
					break;
				case EmfPlusRecordType.EmfPolyPolyline:
					// The bool passed to PlayPolyPolyline, PlayPolyPolygon and PlayPolyDraw is
					// true for the 32-bit point records. It is false only for the 16-bit records
					// EmfPolyPolygon16 and EmfPolyDraw16 further down.
					this.PlayPolyPolyline(this.ReadNativeBytes(data, dataSize), true);
					break;
				case EmfPlusRecordType.EmfPolyPolygon:
					this.PlayPolyPolygon(this.ReadNativeBytes(data, dataSize), true);
					break;
				case EmfPlusRecordType.EmfSetWindowExtEx:
					this.SetWindowExtent(data);
					break;
				case EmfPlusRecordType.EmfSetWindowOrgEx:
					this.PlayWindowOrigin(data);
					break;
				case EmfPlusRecordType.EmfSetViewportExtEx:
					this.SetViewportExtent(data);
					break;
				case EmfPlusRecordType.EmfSetViewportOrgEx:
					this.SetViewportOrigin(data);
					break;
				// The end-of-file record resets playback state, so a later metafile played through
				// the same object starts fresh.
				case EmfPlusRecordType.EmfEof:
					this.ResetPlayback();
					break;
				case EmfPlusRecordType.EmfSetPixelV:
					this.PlaySetPixel(data);
					break;
				case EmfPlusRecordType.EmfSetMapMode:
					this.PlayMapMode(data);
					break;
				case EmfPlusRecordType.EmfSetBkMode:
					this.ApplyBackgroundMode(data);
					break;
				case EmfPlusRecordType.EmfSetPolyFillMode:
					this.PlayFillMode(data);
					break;
				case EmfPlusRecordType.EmfSetStretchBltMode:
					this.SetStretchMode(data);
					break;
				case EmfPlusRecordType.EmfSetTextAlign:
					this.SetTextAlign(data);
					break;
				case EmfPlusRecordType.EmfSetTextColor:
					this.ApplyTextColor(data);
					break;
				case EmfPlusRecordType.EmfSetBkColor:
					this.SetBackgroundColor(data);
					break;
				case EmfPlusRecordType.EmfOffsetClipRgn:
					this.OffsetClip(data);
					break;
				case EmfPlusRecordType.EmfMoveToEx:
					this.PlayMoveTo(data);
					break;
				case EmfPlusRecordType.EmfExcludeClipRect:
					this.ExcludeClipRect(data);
					break;
				case EmfPlusRecordType.EmfIntersectClipRect:
					this.IntersectClipRect(data);
					break;
				case EmfPlusRecordType.EmfScaleViewportExtEx:
					this.ScaleViewportExtent(data);
					break;
				case EmfPlusRecordType.EmfScaleWindowExtEx:
					this.ScaleWindowExtent(data);
					break;
				case EmfPlusRecordType.EmfSaveDC:
					this.PlaySaveState(this.ReadNativeBytes(data, dataSize));
					break;
				case EmfPlusRecordType.EmfRestoreDC:
					this.PlayRestoreState(this.ReadNativeBytes(data, dataSize));
					break;
				// These are the same two transform handlers used in the text-only branch.
				case EmfPlusRecordType.EmfSetWorldTransform:
					this.ApplyWorldTransform(data);
					break;
				case EmfPlusRecordType.EmfModifyWorldTransform:
					this.PlayWorldTransform(data);
					break;
				case EmfPlusRecordType.EmfSelectObject:
					this.PlaySelectObject(this.ReadNativeBytes(data, dataSize));
					break;
				case EmfPlusRecordType.EmfCreatePen:
					this.ApplyPen(data);
					break;
				case EmfPlusRecordType.EmfCreateBrushIndirect:
					this.PlayCreateBrush(data);
					break;
				case EmfPlusRecordType.EmfDeleteObject:
					this.PlayDeleteObject(this.ReadNativeBytes(data, dataSize));
					break;
				case EmfPlusRecordType.EmfAngleArc:
					this.PlayAngleArc(data);
					break;
				case EmfPlusRecordType.EmfEllipse:
					this.RenderEllipse(data);
					break;
				case EmfPlusRecordType.EmfRectangle:
					this.RenderRectangle(data);
					break;
				case EmfPlusRecordType.EmfRoundRect:
					this.RenderRoundedRectangle(data);
					break;
				// EmfRoundArc and EmfArcTo share RenderArc, and the flag is true only for
				// EmfArcTo.
				case EmfPlusRecordType.EmfRoundArc:
					this.RenderArc(data, false);
					break;
				case EmfPlusRecordType.EmfChord:
					this.RenderChord(data);
					break;
				case EmfPlusRecordType.EmfPie:
					this.RenderPie(data);
					break;
				case EmfPlusRecordType.EmfLineTo:
					this.PlayLineTo(data);
					break;
				case EmfPlusRecordType.EmfArcTo:
					this.RenderArc(data, true);
					break;
				case EmfPlusRecordType.EmfPolyDraw:
					this.PlayPolyDraw(this.ReadNativeBytes(data, dataSize), true);
					break;
				case EmfPlusRecordType.EmfSetArcDirection:
					this.SetArcDirection(data);
					break;
				case EmfPlusRecordType.EmfSetMiterLimit:
					this.PlayMiterLimit(data);
					break;
				case EmfPlusRecordType.EmfBeginPath:
					this.BeginPathRecord(data);
					break;
				case EmfPlusRecordType.EmfEndPath:
					this.EndPathRecord(data);
					break;
				case EmfPlusRecordType.EmfCloseFigure:
					this.ClosePathFigures(data);
					break;
				case EmfPlusRecordType.EmfFillPath:
					this.RenderFillPath(data);
					break;
				case EmfPlusRecordType.EmfStrokeAndFillPath:
					this.StrokeAndFillPath(data);
					break;
				case EmfPlusRecordType.EmfStrokePath:
					this.StrokePath(data);
					break;
				case EmfPlusRecordType.EmfFlattenPath:
					this.FlattenPath(data);
					break;
				case EmfPlusRecordType.EmfWidenPath:
					this.WidenPath(data);
					break;
				case EmfPlusRecordType.EmfSelectClipPath:
					this.SelectClipPath(data);
					break;
				case EmfPlusRecordType.EmfAbortPath:
					this.AbortPathRecord(data);
					break;
				case EmfPlusRecordType.EmfFillRgn:
					// The three region records pass both the copied bytes and the original pointer
					// to their handlers.
					this.FillRegion(this.ReadNativeBytes(data, dataSize), data);
					break;
				case EmfPlusRecordType.EmfPaintRgn:
					this.PaintRegion(this.ReadNativeBytes(data, dataSize), data);
					break;
				case EmfPlusRecordType.EmfExtSelectClipRgn:
					this.SelectClipRegion(this.ReadNativeBytes(data, dataSize), data);
					break;
				case EmfPlusRecordType.EmfBitBlt:
					this.PlayBitBlt(data);
					break;
				case EmfPlusRecordType.EmfStretchBlt:
					this.PlayStretchBlt(data);
					break;
				case EmfPlusRecordType.EmfMaskBlt:
					this.PlayMaskBlt(data);
					break;
				case EmfPlusRecordType.EmfStretchDIBits:
					this.PlayStretchDIBits(data);
					break;
				case EmfPlusRecordType.EmfExtCreateFontIndirect:
					this.ResolveFontFromHandle(data);
					break;
				case EmfPlusRecordType.EmfExtTextOutA:
					// In full mode text records are painted, unlike the text-only branch, which
					// only reads them.
					this.PaintText(data, false);
					break;
				case EmfPlusRecordType.EmfExtTextOutW:
					this.PaintText(data, true);
					break;
				// Most 16-bit point records have their own handlers. The exceptions are
				// EmfPolyPolygon16 and EmfPolyDraw16, which reuse the 32-bit handlers with the
				// flag set to false.
				case EmfPlusRecordType.EmfPolyBezier16:
					this.PlayPolyBezier16(data);
					break;
				case EmfPlusRecordType.EmfPolygon16:
					this.RenderPolygon16(data);
					break;
				case EmfPlusRecordType.EmfPolyline16:
					this.PlayPolyline16(data);
					break;
				case EmfPlusRecordType.EmfPolyBezierTo16:
					this.PlayPolyBezierTo16(data);
					break;
				case EmfPlusRecordType.EmfPolylineTo16:
					this.PlayPolylineTo16(data);
					break;
				case EmfPlusRecordType.EmfPolyPolygon16:
					this.PlayPolyPolygon(this.ReadNativeBytes(data, dataSize), false);
					break;
				case EmfPlusRecordType.EmfPolyDraw16:
					this.PlayPolyDraw(this.ReadNativeBytes(data, dataSize), false);
					break;
				case EmfPlusRecordType.EmfCreateDibPatternBrushPt:
					this.CreateDibPatternBrush(data);
					break;
				case EmfPlusRecordType.EmfExtCreatePen:
					this.PlayExtCreatePen(data);
					break;
				case EmfPlusRecordType.EmfSetIcmMode:
					this.SetIcmMode(data);
					break;
				case EmfPlusRecordType.EmfAlphaBlend:
					this.PlayAlphaBlend(data);
					break;
				case EmfPlusRecordType.EmfSetLayout:
					this.SetLayoutMode(data);
					break;
				}
			}
			catch
			{
				// Any exception from a handler or from ReadNativeBytes is swallowed here. Only the
				// current record is lost, and enumeration continues with the next one.
				return true;
			}
			// Record types with no case, such as the EmfPlus records, also reach this line with no
			// action taken.
			return true;
		}
	}
}
