using System;
using System.Drawing.Imaging;

namespace talvira
{
	internal partial class PathRenderer : GraphicsHandleBase
	{
		private bool PlayRecord(EmfPlusRecordType recordType, int flags, int dataSize, IntPtr data, PlayRecordCallback callbackData)
		{
			bool textOnly = false;
			if (this.context != null && this.context.Actions() != null)
			{
				textOnly = this.context.Actions().TextOnly;
			}
			try
			{
				if (textOnly)
				{
					switch (recordType)
					{
					case EmfPlusRecordType.EmfSetWorldTransform:
						this.ApplyWorldTransform(data);
						break;
					case EmfPlusRecordType.EmfModifyWorldTransform:
						this.PlayWorldTransform(data);
						break;
					case EmfPlusRecordType.EmfExtTextOutA:
						this.ReadEmbeddedData(data, false);
						break;
					case EmfPlusRecordType.EmfExtTextOutW:
						this.ReadEmbeddedData(data, true);
						break;
					}
					return true;
				}
				switch (recordType)
				{
				case EmfPlusRecordType.EmfHeader:
					this.PlayRectangleRecord(this.ReadNativeBytes(data, dataSize));
					break;
				case EmfPlusRecordType.EmfPolyBezier:
					this.ApplyBezierPath(data);
					break;
				case EmfPlusRecordType.EmfPolygon:
					this.RenderPolygon(data);
					break;
				case EmfPlusRecordType.EmfPolyline:
					this.RenderOutline(data);
					break;
				case EmfPlusRecordType.EmfPolyBezierTo:
					this.PlayPathRecords(data);
					break;
				case EmfPlusRecordType.EmfPolyLineTo:
					this.DrawPolylineRegion(data);
					break;
				case EmfPlusRecordType.EmfPolyPolyline:
					this.ParsePathData2(this.ReadNativeBytes(data, dataSize), true);
					break;
				case EmfPlusRecordType.EmfPolyPolygon:
					this.PlayPathRecord(this.ReadNativeBytes(data, dataSize), true);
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
				case EmfPlusRecordType.EmfEof:
					this.ResetPlayback();
					break;
				case EmfPlusRecordType.EmfSetPixelV:
					this.DrawCurves(data);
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
					this.ApplyFillSetting(data);
					break;
				case EmfPlusRecordType.EmfSetTextColor:
					this.ApplyTextColor(data);
					break;
				case EmfPlusRecordType.EmfSetBkColor:
					this.ApplyBrushColor(data);
					break;
				case EmfPlusRecordType.EmfOffsetClipRgn:
					this.MoveToPoint(data);
					break;
				case EmfPlusRecordType.EmfMoveToEx:
					this.RecordFigure(data);
					break;
				case EmfPlusRecordType.EmfExcludeClipRect:
					this.ApplyClipPath(data);
					break;
				case EmfPlusRecordType.EmfIntersectClipRect:
					this.ApplyBounds(data);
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
					this.PlayBrushRecord(data);
					break;
				case EmfPlusRecordType.EmfDeleteObject:
					this.PlayStoreObject(this.ReadNativeBytes(data, dataSize));
					break;
				case EmfPlusRecordType.EmfAngleArc:
					this.PlayPathRecord(data);
					break;
				case EmfPlusRecordType.EmfEllipse:
					this.PlayFillRecord(data);
					break;
				case EmfPlusRecordType.EmfRectangle:
					this.RenderItem(data);
					break;
				case EmfPlusRecordType.EmfRoundRect:
					this.RenderRoundedRectangle(data);
					break;
				case EmfPlusRecordType.EmfRoundArc:
					this.RenderSegment(data, false);
					break;
				case EmfPlusRecordType.EmfChord:
					this.RenderArc(data);
					break;
				case EmfPlusRecordType.EmfPie:
					this.RenderPie(data);
					break;
				case EmfPlusRecordType.EmfLineTo:
					this.PlayDrawRecord(data);
					break;
				case EmfPlusRecordType.EmfArcTo:
					this.RenderSegment(data, true);
					break;
				case EmfPlusRecordType.EmfPolyDraw:
					this.ParsePathData(this.ReadNativeBytes(data, dataSize), true);
					break;
				case EmfPlusRecordType.EmfSetArcDirection:
					this.ApplyGraphicsState(data);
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
					this.RenderPath(data);
					break;
				case EmfPlusRecordType.EmfStrokePath:
					this.RenderClipPath(data);
					break;
				case EmfPlusRecordType.EmfFlattenPath:
					this.FlattenPath(data);
					break;
				case EmfPlusRecordType.EmfWidenPath:
					this.WidenPath(data);
					break;
				case EmfPlusRecordType.EmfSelectClipPath:
					this.ApplyClipPath2(data);
					break;
				case EmfPlusRecordType.EmfAbortPath:
					this.AbortPathRecord(data);
					break;
				case EmfPlusRecordType.EmfFillRgn:
					this.ReadBrushRegion(this.ReadNativeBytes(data, dataSize), data);
					break;
				case EmfPlusRecordType.EmfPaintRgn:
					this.ReadClipRegion(this.ReadNativeBytes(data, dataSize), data);
					break;
				case EmfPlusRecordType.EmfExtSelectClipRgn:
					this.PlayRecord(this.ReadNativeBytes(data, dataSize), data);
					break;
				case EmfPlusRecordType.EmfBitBlt:
					this.PlayBitmapRecord(data);
					break;
				case EmfPlusRecordType.EmfStretchBlt:
					this.PlayTextRecord(data);
					break;
				case EmfPlusRecordType.EmfMaskBlt:
					this.DrawPageRegion(data);
					break;
				case EmfPlusRecordType.EmfStretchDIBits:
					this.PlayDrawRectRecord(data);
					break;
				case EmfPlusRecordType.EmfExtCreateFontIndirect:
					this.ResolveFontFromHandle(data);
					break;
				case EmfPlusRecordType.EmfExtTextOutA:
					this.PaintText(data, false);
					break;
				case EmfPlusRecordType.EmfExtTextOutW:
					this.PaintText(data, true);
					break;
				case EmfPlusRecordType.EmfPolyBezier16:
					this.ApplyPolyBezierPath(data);
					break;
				case EmfPlusRecordType.EmfPolygon16:
					this.RecordPolygon(data);
					break;
				case EmfPlusRecordType.EmfPolyline16:
					this.RenderEdges(data);
					break;
				case EmfPlusRecordType.EmfPolyBezierTo16:
					this.PlayGlyphPathRecords(data);
					break;
				case EmfPlusRecordType.EmfPolylineTo16:
					this.DrawPolylineSegments(data);
					break;
				case EmfPlusRecordType.EmfPolyPolygon16:
					this.PlayPathRecord(this.ReadNativeBytes(data, dataSize), false);
					break;
				case EmfPlusRecordType.EmfPolyDraw16:
					this.ParsePathData(this.ReadNativeBytes(data, dataSize), false);
					break;
				case EmfPlusRecordType.EmfCreateDibPatternBrushPt:
					this.DrawTiledImage(data);
					break;
				case EmfPlusRecordType.EmfExtCreatePen:
					this.PlayPenRecord(data);
					break;
				case EmfPlusRecordType.EmfSetIcmMode:
					this.SetIcmMode(data);
					break;
				case EmfPlusRecordType.EmfAlphaBlend:
					this.DrawRecord(data);
					break;
				case EmfPlusRecordType.EmfSetLayout:
					this.SetLayoutMode(data);
					break;
				}
			}
			catch
			{
				return true;
			}
			return true;
		}
	}
}
