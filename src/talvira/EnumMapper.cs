/*
 * Translates enum values between the EvoPdf namespace and the program's own enums, plus the
 * LinearGradientMode and DashStyle enums from System.Drawing.Drawing2D, with one switch statement
 * per method. Methods that take an EvoPdf value return the other type, and methods that take the
 * other type return an EvoPdf value. Many methods come in pairs that undo each other over their
 * named cases, so such a value survives a round trip unchanged. Each switch ends in a default
 * branch, so an unmatched input yields a fallback value instead of an exception. No method keeps
 * state, so calls may come in any order.
 */
using System.Drawing;
using System.Drawing.Text;
using System.Drawing.Drawing2D;
using talvira;

namespace talvira
{
    /// <summary>
    /// Holds no fields; each member is a static, self-contained switch, so nothing has to be
    /// created or called first.
    /// </summary>
    internal class EnumMapper
    {
        /// <summary>
        /// Maps three color spaces by name. Any other value falls back to Rgb, the same result RGB
        /// gives, so the two can't be told apart afterwards.
        /// </summary>
        public static LineCapStyle2 ConvertColorSpace(EvoPdf.ColorSpace value)
        {
            switch (value)
            {
                case EvoPdf.ColorSpace.RGB:
                    return LineCapStyle2.Rgb;
                case EvoPdf.ColorSpace.CMYK:
                    return LineCapStyle2.Cmyk;
                case EvoPdf.ColorSpace.Gray:
                    return LineCapStyle2.Gray;
                default:
                    return LineCapStyle2.Rgb;
            }
        }

        /// <summary>
        /// Full, Pdf_A_1b and Pdf_X_1a map to Full, PdfA1b and PdfX1a. Any other subset also
        /// becomes Full, so the output alone doesn't show whether the input was Full or
        /// unrecognised.
        /// </summary>
        public static ZoomMode2 ConvertStandardSubset(EvoPdf.PdfStandardSubset value)
        {
            switch (value)
            {
                case EvoPdf.PdfStandardSubset.Full:
                    return ZoomMode2.Full;
                case EvoPdf.PdfStandardSubset.Pdf_A_1b:
                    return ZoomMode2.PdfA1b;
                case EvoPdf.PdfStandardSubset.Pdf_X_1a:
                    return ZoomMode2.PdfX1a;
                default:
                    return ZoomMode2.Full;
            }
        }        
        
        

        /// <summary>
        /// Four alignments map by name. Unlike most methods here, an unmatched value gets its own
        /// LineCap2.Default member instead of reusing one of the named results.
        /// </summary>
        public static LineCap2 ConvertHorizontalAlign(EvoPdf.HorizontalTextAlign value)
        {
            switch (value)
            {
                case EvoPdf.HorizontalTextAlign.Center:
                    return LineCap2.Center;
                case EvoPdf.HorizontalTextAlign.Justify:
                    return LineCap2.Justify;
                case EvoPdf.HorizontalTextAlign.Right:
                    return LineCap2.Right;
                case EvoPdf.HorizontalTextAlign.Left:
                    return LineCap2.Left;
                default:
                    // LineCap2.Default can only come from this branch, so callers can use it to
                    // spot an alignment outside the four named ones.
                    return LineCap2.Default;
            }
        }

        /// <summary>
        /// Top, Middle and Bottom map by name; an unmatched value comes out as Top, the same as an
        /// explicit Top.
        /// </summary>
        public static TextRenderMode ConvertVerticalAlign(EvoPdf.VerticalTextAlign value)
        {
            switch (value)
            {
                case EvoPdf.VerticalTextAlign.Top:
                    return TextRenderMode.Top;
                case EvoPdf.VerticalTextAlign.Middle:
                    return TextRenderMode.Middle;
                case EvoPdf.VerticalTextAlign.Bottom:
                    return TextRenderMode.Bottom;
                default:
                    return TextRenderMode.Top;
            }
        }        

        

        /// <summary>
        /// Three exit modes map to the PageMode members of the same name. UseNone has no case of
        /// its own and reaches PageMode.UseNone through the default, as does any other value.
        /// </summary>
        public static PageMode ConvertFullScreenExitMode(EvoPdf.ViewerFullScreenExitMode value)
        {
            switch (value)
            {
                case EvoPdf.ViewerFullScreenExitMode.UseThumbs: 
                    return PageMode.UseThumbs;
                case EvoPdf.ViewerFullScreenExitMode.UseOC: 
                    return PageMode.UseOC;
                case EvoPdf.ViewerFullScreenExitMode.UseOutlines:
                    return PageMode.UseOutlines;
                default:
                    return PageMode.UseNone;
            }
        }

        /// <summary>
        /// Inverse of ConvertFullScreenExitMode. The three named modes go back to their EvoPdf
        /// counterparts, and everything else, PageMode.UseNone included, becomes UseNone, so these
        /// four modes round-trip unchanged.
        /// </summary>
        public static EvoPdf.ViewerFullScreenExitMode ToFullScreenExitMode(PageMode value)
        {
            switch (value)
            {
                case PageMode.UseThumbs: 
                    return EvoPdf.ViewerFullScreenExitMode.UseThumbs;
                case PageMode.UseOC: 
                    return EvoPdf.ViewerFullScreenExitMode.UseOC;
                case PageMode.UseOutlines: 
                    return EvoPdf.ViewerFullScreenExitMode.UseOutlines;
                default:
                    return EvoPdf.ViewerFullScreenExitMode.UseNone;
            }
        }
        
        /// <summary>
        /// Only R2L yields RightToLeft; L2R and any other value yield LeftToRight.
        /// </summary>
        public static FillRule ConvertTextOrder(EvoPdf.ViewerTextOrder value)
        {
            switch (value)
            {
                case EvoPdf.ViewerTextOrder.R2L:
                    return FillRule.RightToLeft;
                case EvoPdf.ViewerTextOrder.L2R:
                    return FillRule.LeftToRight;
                default:
                    return FillRule.LeftToRight;
            }
        }
        
        /// <summary>
        /// Reverses ConvertTextOrder. RightToLeft gives R2L and everything else gives L2R, so both
        /// directions survive a round trip.
        /// </summary>
        public static EvoPdf.ViewerTextOrder ToTextOrder(FillRule value)
        {
            switch (value)
            {
                case FillRule.RightToLeft: 
                    return EvoPdf.ViewerTextOrder.R2L;
                case FillRule.LeftToRight:
                    return EvoPdf.ViewerTextOrder.L2R;
                default:
                    return EvoPdf.ViewerTextOrder.L2R;
            }
        }

        /// <summary>
        /// Three layouts map by name. SinglePage has no case and reaches PageLayout.SinglePage
        /// through the default, together with any unmatched value.
        /// </summary>
        public static PageLayout ConvertPageLayout(EvoPdf.ViewerPageLayout value)
        {
            switch (value)
            {
                case EvoPdf.ViewerPageLayout.TwoColumnLeft:
                    return PageLayout.TwoColumnLeft;
                case EvoPdf.ViewerPageLayout.TwoColumnRight: 
                    return PageLayout.TwoColumnRight;
                case EvoPdf.ViewerPageLayout.OneColumn: 
                    return PageLayout.OneColumn;
                default:
                    return PageLayout.SinglePage;
            }
        }
        
        /// <summary>
        /// Reverses ConvertPageLayout with the same three named cases and the same SinglePage
        /// fallback, so the four layouts round-trip unchanged.
        /// </summary>
        public static EvoPdf.ViewerPageLayout ToPageLayout(PageLayout value)
        {
            switch (value)
            {
                case PageLayout.TwoColumnLeft:
                    return EvoPdf.ViewerPageLayout.TwoColumnLeft;
                case PageLayout.TwoColumnRight: 
                    return EvoPdf.ViewerPageLayout.TwoColumnRight;
                case PageLayout.OneColumn: 
                    return EvoPdf.ViewerPageLayout.OneColumn;
                default:
                    return EvoPdf.ViewerPageLayout.SinglePage;
            }
        }
        
        /// <summary>
        /// Six viewer page modes map one-to-one by name; unmatched values become UseNone, the same
        /// as an explicit UseNone.
        /// </summary>
        public static ViewerPageMode2 ConvertPageMode(EvoPdf.ViewerPageMode value)
        {
            switch (value)
            {
                case EvoPdf.ViewerPageMode.UseNone:
                    return ViewerPageMode2.UseNone;
                case EvoPdf.ViewerPageMode.UseOutlines:
                    return ViewerPageMode2.UseOutlines;
                case EvoPdf.ViewerPageMode.UseThumbs:
                    return ViewerPageMode2.UseThumbs;
                case EvoPdf.ViewerPageMode.UseOC:
                    return ViewerPageMode2.UseOC;
                case EvoPdf.ViewerPageMode.UseAttachments:
                    return ViewerPageMode2.UseAttachments;
				case EvoPdf.ViewerPageMode.FullScreen:
                    return ViewerPageMode2.FullScreen;
                default:
                    return ViewerPageMode2.UseNone;
            }
        }
        
        /// <summary>
        /// Exact reverse of ConvertPageMode over the same six members, again with UseNone as the
        /// fallback. When a mode is added, both case lists have to change together, or the new mode
        /// turns into UseNone in one direction without any error.
        /// </summary>
        public static EvoPdf.ViewerPageMode ToPageMode(ViewerPageMode2 value)
        {
            switch (value)
            {
                case ViewerPageMode2.UseNone:
                    return EvoPdf.ViewerPageMode.UseNone;
                case ViewerPageMode2.UseOutlines:
                    return EvoPdf.ViewerPageMode.UseOutlines;
                case ViewerPageMode2.UseThumbs:
                    return EvoPdf.ViewerPageMode.UseThumbs;
                case ViewerPageMode2.UseOC:
                    return EvoPdf.ViewerPageMode.UseOC;
                case ViewerPageMode2.UseAttachments:
                    return EvoPdf.ViewerPageMode.UseAttachments;
				case ViewerPageMode2.FullScreen:
                    return EvoPdf.ViewerPageMode.FullScreen;
                default:
                    return EvoPdf.ViewerPageMode.UseNone;
            }
        }
        
        /// <summary>
        /// Only Landscape gives ToggleState.On; Portrait and any other value give Off.
        /// </summary>
        public static ToggleState ConvertPageOrientation(EvoPdf.PdfPageOrientation value)
        {
            switch (value)
            {
                case EvoPdf.PdfPageOrientation.Landscape:
                    return ToggleState.On;
                default:
                    // Portrait has no case of its own and reaches Off here.
                    return ToggleState.Off;
            }
        }
        
        /// <summary>
        /// Reverse of ConvertPageOrientation. On gives Landscape and any other ToggleState gives
        /// Portrait, so Landscape and Portrait survive a round trip.
        /// </summary>
        public static EvoPdf.PdfPageOrientation ToPageOrientation(ToggleState value)
        {
            switch (value)
            {
                case ToggleState.On:
                    return EvoPdf.PdfPageOrientation.Landscape;
                default:
                    return EvoPdf.PdfPageOrientation.Portrait;
            }
        }
                
        /// <summary>
        /// Fifteen base fonts, Custom included, map one-to-one to FontKey, and an unmatched value
        /// becomes Helvetica. HelveticaBoldOblique pairs with the member spelled
        /// FontKey.HelvetivaBoldOblique, and the reverse method uses the same spelling.
        /// </summary>
        public static FontKey ConvertStdFontFamily(EvoPdf.StdFontBaseFamily value)
        {
            switch (value)
            {
                case EvoPdf.StdFontBaseFamily.Helvetica:
                    return FontKey.Helvetica;
                case EvoPdf.StdFontBaseFamily.HelveticaBold:
                    return FontKey.HelveticaBold;
                case EvoPdf.StdFontBaseFamily.HelveticaOblique:
                    return FontKey.HelveticaOblique;
                case EvoPdf.StdFontBaseFamily.HelveticaBoldOblique:
                    return FontKey.HelvetivaBoldOblique;
                case EvoPdf.StdFontBaseFamily.Courier:
                    return FontKey.Courier;
                case EvoPdf.StdFontBaseFamily.CourierBold:
                    return FontKey.CourierBold;
                case EvoPdf.StdFontBaseFamily.CourierOblique:
                    return FontKey.CourierOblique;
                case EvoPdf.StdFontBaseFamily.CourierBoldOblique:
                    return FontKey.CourierBoldOblique;
                case EvoPdf.StdFontBaseFamily.TimesRoman:
                    return FontKey.TimesRoman;
                case EvoPdf.StdFontBaseFamily.TimesBold:
                    return FontKey.TimesBold;
                case EvoPdf.StdFontBaseFamily.TimesItalic:
                    return FontKey.TimesItalic;
                case EvoPdf.StdFontBaseFamily.TimesBoldItalic:
                    return FontKey.TimesBoldItalic;
                case EvoPdf.StdFontBaseFamily.Symbol:
                    return FontKey.Symbol;
                case EvoPdf.StdFontBaseFamily.ZapfDingbats:
                    return FontKey.ZapfDingbats;
                case EvoPdf.StdFontBaseFamily.Custom:
                    return FontKey.Custom;
                default:
                    // An unmatched family comes out the same as an explicit Helvetica, so the
                    // result does not show that the input was unknown.
                    return FontKey.Helvetica;
            }
        }
        
        /// <summary>
        /// Reverse of ConvertStdFontFamily over the same fifteen members, with Helvetica as the
        /// fallback, so a round trip from either side returns the starting font.
        /// </summary>
        public static EvoPdf.StdFontBaseFamily ToStdFontFamily(FontKey value)
        {
            switch (value)
            {
                case FontKey.Helvetica:
                    return EvoPdf.StdFontBaseFamily.Helvetica;
                case FontKey.HelveticaBold:
                    return EvoPdf.StdFontBaseFamily.HelveticaBold;
                case FontKey.HelveticaOblique:
                    return EvoPdf.StdFontBaseFamily.HelveticaOblique;
                case FontKey.HelvetivaBoldOblique:
                    return EvoPdf.StdFontBaseFamily.HelveticaBoldOblique;
                case FontKey.Courier:
                    return EvoPdf.StdFontBaseFamily.Courier;
                case FontKey.CourierBold:
                    return EvoPdf.StdFontBaseFamily.CourierBold;
                case FontKey.CourierOblique:
                    return EvoPdf.StdFontBaseFamily.CourierOblique;
                case FontKey.CourierBoldOblique:
                    return EvoPdf.StdFontBaseFamily.CourierBoldOblique;
                case FontKey.TimesRoman:
                    return EvoPdf.StdFontBaseFamily.TimesRoman;
                case FontKey.TimesBold:
                    return EvoPdf.StdFontBaseFamily.TimesBold;
                case FontKey.TimesItalic:
                    return EvoPdf.StdFontBaseFamily.TimesItalic;
                case FontKey.TimesBoldItalic:
                    return EvoPdf.StdFontBaseFamily.TimesBoldItalic;
                case FontKey.Symbol:
                    return EvoPdf.StdFontBaseFamily.Symbol;
                case FontKey.ZapfDingbats:
                    return EvoPdf.StdFontBaseFamily.ZapfDingbats;
                case FontKey.Custom:
                    return EvoPdf.StdFontBaseFamily.Custom;
                default:
                    return EvoPdf.StdFontBaseFamily.Helvetica;
            }
        }
        
        /// <summary>
        /// Seven CJK fonts map by name. An unmatched value becomes HanyangSystemsGothicMedium,
        /// which is the third case listed, not the first.
        /// </summary>
        public static StandardCJKFontName ConvertCjkFont(EvoPdf.StandardCJKFont value)
        {
            switch (value)
            {
                case EvoPdf.StandardCJKFont.HeiseiKakuGothicW5: return StandardCJKFontName.HeiseiKakuGothicW5;
                case EvoPdf.StandardCJKFont.HeiseiMinchoW3: return StandardCJKFontName.HeiseiMinchoW3;
                case EvoPdf.StandardCJKFont.HanyangSystemsGothicMedium: return StandardCJKFontName.HanyangSystemsGothicMedium;
                case EvoPdf.StandardCJKFont.HanyangSystemsShinMyeongJoMedium: return StandardCJKFontName.HanyangSystemsShinMyeongJoMedium;
                case EvoPdf.StandardCJKFont.MonotypeHeiMedium: return StandardCJKFontName.MonotypeHeiMedium;
                case EvoPdf.StandardCJKFont.MonotypeSungLight: return StandardCJKFontName.MonotypeSungLight;
                case EvoPdf.StandardCJKFont.SinoTypeSongLight: return StandardCJKFontName.SinoTypeSongLight;
                default: return StandardCJKFontName.HanyangSystemsGothicMedium;
            }
        }
        
        /// <summary>
        /// Docking positions map to ViewMode2 by a fixed numbering that doesn't follow the order of
        /// the cases: NotDocked 0, Bottom 1, Top 2, Left 3, Right 4, Fill 5. Any other value
        /// becomes Mode0.
        /// </summary>
        public static ViewMode2 ConvertTemplateDocking(EvoPdf.TemplateDocking value)
        {
            switch (value)
            {
                case EvoPdf.TemplateDocking.NotDocked: return ViewMode2.Mode0;
                case EvoPdf.TemplateDocking.Left: return ViewMode2.Mode3;
                case EvoPdf.TemplateDocking.Bottom: return ViewMode2.Mode1;
                case EvoPdf.TemplateDocking.Right: return ViewMode2.Mode4;
                case EvoPdf.TemplateDocking.Top: return ViewMode2.Mode2;
                case EvoPdf.TemplateDocking.Fill: return ViewMode2.Mode5;
                default: return ViewMode2.Mode0;
            }
        }
        
        /// <summary>
        /// Inverse of ConvertTemplateDocking, and its table must match that numbering exactly. For
        /// example, Mode1 has to come back as Bottom because Bottom was sent to Mode1. Unmatched
        /// modes become NotDocked.
        /// </summary>
        public static EvoPdf.TemplateDocking ToTemplateDocking(ViewMode2 value)
        {
            switch (value)
            {
                case ViewMode2.Mode0: return EvoPdf.TemplateDocking.NotDocked;
                case ViewMode2.Mode3: return EvoPdf.TemplateDocking.Left;
                case ViewMode2.Mode2: return EvoPdf.TemplateDocking.Top;
                case ViewMode2.Mode1: return EvoPdf.TemplateDocking.Bottom;
                case ViewMode2.Mode4: return EvoPdf.TemplateDocking.Right;
                case ViewMode2.Mode5: return EvoPdf.TemplateDocking.Fill;
                default: return EvoPdf.TemplateDocking.NotDocked;
            }
        }
        
        /// <summary>
        /// Anchorings map to ranks in case order: NotAnchored Rank0, Center Rank1, TopLeft Rank2,
        /// TopRight Rank3, BottomLeft Rank4, BottomRight Rank5. Unmatched values get Rank0.
        /// </summary>
        public static Priority ConvertTemplateAnchoring(EvoPdf.TemplateAnchoring value)
        {
            switch (value)
            {
                case EvoPdf.TemplateAnchoring.NotAnchored:
                    return Priority.Rank0;
                case EvoPdf.TemplateAnchoring.Center:
                    return Priority.Rank1;
                case EvoPdf.TemplateAnchoring.TopLeft:
                    return Priority.Rank2;
                case EvoPdf.TemplateAnchoring.TopRight:
                    return Priority.Rank3;
                case EvoPdf.TemplateAnchoring.BottomLeft:
                    return Priority.Rank4;
                case EvoPdf.TemplateAnchoring.BottomRight:
                    return Priority.Rank5;
                default: 
                    return Priority.Rank0;
            }
        }
        
        /// <summary>
        /// Inverse of ConvertTemplateAnchoring with the same numbering; for example, Rank3 gives
        /// TopRight. Unmatched ranks give NotAnchored.
        /// </summary>
        public static EvoPdf.TemplateAnchoring ToTemplateAnchoring(Priority value)
        {
            switch (value)
            {
                case Priority.Rank0:
                    return EvoPdf.TemplateAnchoring.NotAnchored;
                case Priority.Rank1:
                    return EvoPdf.TemplateAnchoring.Center;
                case Priority.Rank2:
                    return EvoPdf.TemplateAnchoring.TopLeft;
                case Priority.Rank3:
                    return EvoPdf.TemplateAnchoring.TopRight;
                case Priority.Rank4:
                    return EvoPdf.TemplateAnchoring.BottomLeft;
                case Priority.Rank5:
                    return EvoPdf.TemplateAnchoring.BottomRight;
                default: 
                    return EvoPdf.TemplateAnchoring.NotAnchored;
            }
        }

        /// <summary>
        /// Sixteen blend modes map to the IStyle members of the same name. An unmatched value
        /// becomes Normal, identical to an explicit Normal.
        /// </summary>
        public static IStyle ConvertBlending(EvoPdf.Blending value)
        {
            switch (value)
            {
                case EvoPdf.Blending.Color: return IStyle.Color;
                case EvoPdf.Blending.ColorBurn: return IStyle.ColorBurn;
                case EvoPdf.Blending.ColorDodge: return IStyle.ColorDodge;
                case EvoPdf.Blending.Darken: return IStyle.Darken;
                case EvoPdf.Blending.Difference: return IStyle.Difference;
                case EvoPdf.Blending.SoftLight: return IStyle.SoftLight;
                case EvoPdf.Blending.Overlay: return IStyle.Overlay;
                case EvoPdf.Blending.Screen: return IStyle.Screen;
                case EvoPdf.Blending.Saturation: return IStyle.Saturation;
                case EvoPdf.Blending.Normal: return IStyle.Normal;
                case EvoPdf.Blending.Multiply: return IStyle.Multiply;
                case EvoPdf.Blending.Hue: return IStyle.Hue;
                case EvoPdf.Blending.HardLight: return IStyle.HardLight;
                case EvoPdf.Blending.Exclusion: return IStyle.Exclusion;
                case EvoPdf.Blending.Luminosity: return IStyle.Luminosity;
                case EvoPdf.Blending.Lighten: return IStyle.Lighten;
                default: return IStyle.Normal;
            }
        }
        
        /// <summary>
        /// Four quarter-turn angles map by name; an unmatched value becomes Rotate0.
        /// </summary>
        public static PageRotation ConvertRotationAngle(EvoPdf.RotationAngle value)
        {
            switch (value)
            {
                case EvoPdf.RotationAngle.Rotate_0: return PageRotation.Rotate0;
                case EvoPdf.RotationAngle.Rotate_90: return PageRotation.Rotate90;
                case EvoPdf.RotationAngle.Rotate_180: return PageRotation.Rotate180;
                case EvoPdf.RotationAngle.Rotate_270: return PageRotation.Rotate270;
                default: 
                    return PageRotation.Rotate0;
            }
        }
        
        /// <summary>
        /// The four PageRotation members map back by name. For any other value, the default branch
        /// looks at the underlying integer to choose the result.
        /// </summary>
        public static EvoPdf.RotationAngle ToRotationAngle(PageRotation value)
        {
            switch (value)
            {
                case PageRotation.Rotate0: 
                    return EvoPdf.RotationAngle.Rotate_0;
                case PageRotation.Rotate90: 
                    return EvoPdf.RotationAngle.Rotate_90;
                case PageRotation.Rotate180: 
                    return EvoPdf.RotationAngle.Rotate_180;
                case PageRotation.Rotate270: 
                    return EvoPdf.RotationAngle.Rotate_270;
                default: 
                    // A non-negative unmatched value is treated as no rotation, so an input of 45
                    // gives Rotate_0.
                    if ((int)value >= 0)
                        return EvoPdf.RotationAngle.Rotate_0;
                    // A negative value is shifted by 360 and cast straight to RotationAngle; for
                    // example, -90 gives (RotationAngle)270. The result only names an angle if
                    // RotationAngle has a member with that underlying value.
                    return (EvoPdf.RotationAngle)(360+(int)value);
            }
        }
        
        /// <summary>
        /// Turns an EvoPdf gradient direction into the System.Drawing.Drawing2D LinearGradientMode
        /// of the same name; unmatched values become Horizontal.
        /// </summary>
        public static LinearGradientMode ToLinearGradientMode(EvoPdf.GradientDirection value)
        {
            switch (value)
            {
                case EvoPdf.GradientDirection.Vertical:
                    return LinearGradientMode.Vertical;
                case EvoPdf.GradientDirection.Horizontal:
                    return LinearGradientMode.Horizontal;
                case EvoPdf.GradientDirection.ForwardDiagonal:
                    return LinearGradientMode.ForwardDiagonal;
                case EvoPdf.GradientDirection.BackwardDiagonal:
                    return LinearGradientMode.BackwardDiagonal;
                default: 
                    return LinearGradientMode.Horizontal;
            }
            
        }
        
        /// <summary>
        /// Reverse of ToLinearGradientMode over the same four directions, again with Horizontal as
        /// the fallback, so each direction round-trips.
        /// </summary>
        public static EvoPdf.GradientDirection ToGradientDirection(LinearGradientMode value)
        {
            switch (value)
            {
                case LinearGradientMode.Vertical:
                    return EvoPdf.GradientDirection.Vertical;
                case LinearGradientMode.Horizontal:
                    return EvoPdf.GradientDirection.Horizontal;
                case LinearGradientMode.ForwardDiagonal:
                    return EvoPdf.GradientDirection.ForwardDiagonal;
                case LinearGradientMode.BackwardDiagonal:
                    return EvoPdf.GradientDirection.BackwardDiagonal;
                default: 
                    return EvoPdf.GradientDirection.Horizontal;
            }
            
        }
        
        /// <summary>
        /// Miter, round and bevel joins map to ShadingType. Both the explicit Default case and any
        /// unmatched value give ShadingType.Default.
        /// </summary>
        public static ShadingType ConvertLineJoin(EvoPdf.LineJoinStyle value)
        {
            switch (value)
            {
                case EvoPdf.LineJoinStyle.MiterJoin: return ShadingType.Miter;
                case EvoPdf.LineJoinStyle.RoundJoin: return ShadingType.Round;
                case EvoPdf.LineJoinStyle.BevelJoin: return ShadingType.Bevel;
                case EvoPdf.LineJoinStyle.Default: return ShadingType.Default;
                default: return ShadingType.Default;
            }
        }
        
        /// <summary>
        /// Default, butt, round and projecting-square caps map to BlendMode2. Unmatched values
        /// share BlendMode2.Default with the explicit Default case.
        /// </summary>
        public static BlendMode2 ConvertLineCap(EvoPdf.LineCapStyle value)
        {
            switch (value)
            {
                case EvoPdf.LineCapStyle.Default: return BlendMode2.Default;
                case EvoPdf.LineCapStyle.ButtCap: return BlendMode2.Butt;
                case EvoPdf.LineCapStyle.RoundCap: return BlendMode2.Round;
                case EvoPdf.LineCapStyle.ProjectingSquareCap: return BlendMode2.ProjectingSquare;
                default: return BlendMode2.Default;
            }
        }
        
        /// <summary>
        /// Gives the DashStyle for a line dash style. Solid, Default and any unmatched value all
        /// give DashStyle.Solid, so the result can't tell them apart.
        /// </summary>
        public static DashStyle ToDashStyle(EvoPdf.LineDashStyle value)
        {
            switch (value)
            {
                case EvoPdf.LineDashStyle.Solid: return DashStyle.Solid;
                case EvoPdf.LineDashStyle.Dash: return DashStyle.Dash;
                case EvoPdf.LineDashStyle.Dot: return DashStyle.Dot;
                case EvoPdf.LineDashStyle.DashDot: return DashStyle.DashDot;
                case EvoPdf.LineDashStyle.DashDotDot: return DashStyle.DashDotDot;
                case EvoPdf.LineDashStyle.Default: return DashStyle.Solid;
                default: return DashStyle.Solid;
            }
        }
        
        /// <summary>
        /// Key sizes map as 40-bit to Fit, 128-bit to Stretch and 256-bit to Center. An unmatched
        /// size gets Stretch, the same result as 128-bit.
        /// </summary>
        public static ScaleMode ConvertKeySize(EvoPdf.EncryptionKeySize value)
        {
            switch (value)
            {
                case EvoPdf.EncryptionKeySize.EncryptKey40Bit: return ScaleMode.Fit;
                case EvoPdf.EncryptionKeySize.EncryptKey128Bit: return ScaleMode.Stretch;
                case EvoPdf.EncryptionKeySize.EncryptKey256Bit: return ScaleMode.Center;
                default: return ScaleMode.Stretch;
            }
        }
        
        /// <summary>
        /// Reverse of ConvertKeySize: Fit, Stretch and Center give 40, 128 and 256 bits. Any other
        /// ScaleMode gives 128 bits, which matches the forward method's fallback.
        /// </summary>
        public static EvoPdf.EncryptionKeySize ToKeySize(ScaleMode value)
        {
            switch (value)
            {
                case ScaleMode.Fit: return EvoPdf.EncryptionKeySize.EncryptKey40Bit;
                case ScaleMode.Stretch: return EvoPdf.EncryptionKeySize.EncryptKey128Bit;
                case ScaleMode.Center: return EvoPdf.EncryptionKeySize.EncryptKey256Bit;
                default: return EvoPdf.EncryptionKeySize.EncryptKey128Bit;
            }
        }
        
        /// <summary>
        /// RC4 and AES map to Rc4 and Aes; an unmatched algorithm falls back to Rc4.
        /// </summary>
        public static RenderMode ConvertEncryptionAlgorithm(EvoPdf.EncryptionAlgorithm value)
        {
            switch (value)
            {
                case EvoPdf.EncryptionAlgorithm.RC4: return RenderMode.Rc4;
                case EvoPdf.EncryptionAlgorithm.AES: return RenderMode.Aes;
                default: return RenderMode.Rc4;
            }
        }
        
        /// <summary>
        /// Reverse of ConvertEncryptionAlgorithm, with RC4 as the fallback in this direction too,
        /// so the two algorithms round-trip.
        /// </summary>
        public static EvoPdf.EncryptionAlgorithm ToEncryptionAlgorithm(RenderMode value)
        {
            switch (value)
            {
                case RenderMode.Rc4: return EvoPdf.EncryptionAlgorithm.RC4;
                case RenderMode.Aes: return EvoPdf.EncryptionAlgorithm.AES;
                default: return EvoPdf.EncryptionAlgorithm.RC4;
            }
        }
        
        /// <summary>
        /// Maps four certificate system stores to the LinkTarget members CA, MY, ROOT and SPC. An
        /// unmatched store gives MY, the same as PersonalCertificates.
        /// </summary>
        public static LinkTarget ConvertCertStore(EvoPdf.CertSystemStore value)
        {
            switch (value)
            {
                case EvoPdf.CertSystemStore.CertificationAuthorities:
                    return LinkTarget.CA;
                case EvoPdf.CertSystemStore.PersonalCertificates:
                    return LinkTarget.MY;
                case EvoPdf.CertSystemStore.RootCertificationAuthorities:
                    return LinkTarget.ROOT;
                case EvoPdf.CertSystemStore.SoftwarePublisherCertificates:
                    return LinkTarget.SPC;
                default:
                    return LinkTarget.MY;
            }
        }        
        
        /// <summary>
        /// Seven destination view modes map one-to-one: XYZ, Fit, FitH to FitHorizontal, FitV to
        /// FitVertical, FitB to FitBounds, FitBH to FitBoundsHorizontal and FitBV to
        /// FitBoundsVertical. Unmatched values become XYZ.
        /// </summary>
        public static DestinationFitType ConvertDestinationViewMode(EvoPdf.DestinationViewMode value)
        {
            switch (value)
            {
                case EvoPdf.DestinationViewMode.XYZ: return DestinationFitType.XYZ;
                case EvoPdf.DestinationViewMode.Fit: return DestinationFitType.Fit;
                case EvoPdf.DestinationViewMode.FitH: return DestinationFitType.FitHorizontal;
                case EvoPdf.DestinationViewMode.FitV: return DestinationFitType.FitVertical;
                case EvoPdf.DestinationViewMode.FitB: return DestinationFitType.FitBounds;
                case EvoPdf.DestinationViewMode.FitBH: return DestinationFitType.FitBoundsHorizontal;
                case EvoPdf.DestinationViewMode.FitBV: return DestinationFitType.FitBoundsVertical;
                default: return DestinationFitType.XYZ;
            }
        }
        
        /// <summary>
        /// Reverse of ConvertDestinationViewMode over the same seven members, with XYZ as the
        /// fallback, so each mode round-trips unchanged.
        /// </summary>
        public static EvoPdf.DestinationViewMode ToDestinationViewMode(DestinationFitType value)
        {
            switch (value)
            {
                case DestinationFitType.XYZ: return EvoPdf.DestinationViewMode.XYZ;
                case DestinationFitType.Fit: return EvoPdf.DestinationViewMode.Fit;
                case DestinationFitType.FitHorizontal: return EvoPdf.DestinationViewMode.FitH;
                case DestinationFitType.FitVertical: return EvoPdf.DestinationViewMode.FitV;
                case DestinationFitType.FitBounds: return EvoPdf.DestinationViewMode.FitB;
                case DestinationFitType.FitBoundsHorizontal: return EvoPdf.DestinationViewMode.FitBH;
                case DestinationFitType.FitBoundsVertical: return EvoPdf.DestinationViewMode.FitBV;
                default: return EvoPdf.DestinationViewMode.XYZ;
            }
        }
        
        /// <summary>
        /// Seven note icons map by name; an unmatched value becomes Note, the same as an explicit
        /// Note.
        /// </summary>
        public static AnnotationIcon ConvertTextNoteIcon(EvoPdf.TextNoteIcon value)
        {
            switch (value)
            {
                case EvoPdf.TextNoteIcon.Comment: return AnnotationIcon.Comment;
                case EvoPdf.TextNoteIcon.Help: return AnnotationIcon.Help;
                case EvoPdf.TextNoteIcon.Insert: return AnnotationIcon.Insert;
                case EvoPdf.TextNoteIcon.Key: return AnnotationIcon.Key;
                case EvoPdf.TextNoteIcon.NewParagraph: return AnnotationIcon.NewParagraph;
                case EvoPdf.TextNoteIcon.Note: return AnnotationIcon.Note;
                case EvoPdf.TextNoteIcon.Paragraph: return AnnotationIcon.Paragraph;
                default: return AnnotationIcon.Note;
            }
        }
        
        /// <summary>
        /// Only NoCompression and Best have cases. Normal and any other level fall through to
        /// CompressionType.Normal.
        /// </summary>
        public static CompressionType ConvertCompressionLevel(EvoPdf.PdfCompressionLevel value)
        {
            switch (value)
            {
                case EvoPdf.PdfCompressionLevel.NoCompression: return CompressionType.None;
                case EvoPdf.PdfCompressionLevel.Best: return CompressionType.Best;
                default:
                    return CompressionType.Normal;
            }
        }
        
        /// <summary>
        /// Reverse of ConvertCompressionLevel: None and Best map back, and Normal or any other
        /// CompressionType gives Normal, so the three levels round-trip.
        /// </summary>
        public static EvoPdf.PdfCompressionLevel ToCompressionLevel(CompressionType value)
        {
            switch (value)
            {
                case CompressionType.None: return EvoPdf.PdfCompressionLevel.NoCompression;
                case CompressionType.Best: return EvoPdf.PdfCompressionLevel.Best;
                default:
                    return EvoPdf.PdfCompressionLevel.Normal;
            }
        }
        
        /// <summary>
        /// Three border styles map by name; an unmatched value becomes NoBorder, the same as an
        /// explicit NoBorder.
        /// </summary>
        public static ResizeMode ConvertBorderStyle(EvoPdf.PdfBorderStyle value)
        {
            switch (value)
            {
                case EvoPdf.PdfBorderStyle.Fixed3D: return ResizeMode.Fixed3D;
                case EvoPdf.PdfBorderStyle.FixedSingle: return ResizeMode.FixedSingle;
                case EvoPdf.PdfBorderStyle.NoBorder: return ResizeMode.NoBorder;
                default:
                    return ResizeMode.NoBorder;
            }
        }
        
        /// <summary>
        /// Reverse of ConvertBorderStyle with the same NoBorder fallback, so the three styles
        /// round-trip unchanged.
        /// </summary>
        public static EvoPdf.PdfBorderStyle ToBorderStyle(ResizeMode value)
        {
            switch (value)
            {
                case ResizeMode.Fixed3D: return EvoPdf.PdfBorderStyle.Fixed3D;
                case ResizeMode.FixedSingle: return EvoPdf.PdfBorderStyle.FixedSingle;
                case ResizeMode.NoBorder: return EvoPdf.PdfBorderStyle.NoBorder;
                default:
                    return EvoPdf.PdfBorderStyle.NoBorder;
            }
        }
    }
}
