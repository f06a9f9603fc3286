using System;
using System.Runtime.InteropServices;

namespace EvoPdf
{
	/// <summary>
	/// There are some predefined page sizes in the PdfPageSize class.
	/// </summary>
	[ClassInterface(ClassInterfaceType.AutoDual)]
	public sealed class PdfPageSize
	{
		float width;
		float height;

		/// <summary>
		/// Creates an instance of a Pdf page size with default values
		/// </summary>
		public PdfPageSize()
		{
			width = A4.Width;
			height = A4.Height;
		}
		/// <summary>
		/// Creates an instance of a Pdf page size with the given size
		/// </summary>
		/// <param name="width">The width of the page, in points (1/72 of a logical inch)</param>
		/// <param name="height">The height of the page, in points (1/72 of a logical inch)</param>
		public PdfPageSize(float width, float height)
		{
			this.width = width;
			this.height = height;
		}

		/// <summary>
		/// The width of the page, in points (1/72 of an inch)
		/// </summary>
		public float Width
		{
			get { return width; }
			set { width = value; }
		}

		/// <summary>
		/// The height of the page, in points (1/72 of an inch)
		/// </summary>
		public float Height
		{
			get { return height; }
			set { height = value; }
		}

		/// <summary>
		/// Letter Size, 8.5 x 11 inches
		/// </summary>
		public static readonly PdfPageSize Letter = new PdfPageSize(612, 792);
		/// <summary>
		/// Note Size, 8.5 x 11 inches
		/// </summary>
		public static readonly PdfPageSize Note = new PdfPageSize(612, 792);
		/// <summary>
		/// Legal Size, 8.5 x 14 inches
		/// </summary>
		public static readonly PdfPageSize Legal = new PdfPageSize(612, 1008);
		/// <summary>
		/// ISO 216 Size, 33.11 × 46.81 inches
		/// </summary>
		public static readonly PdfPageSize A0 = new PdfPageSize(2384, 3370);
		/// <summary>
		/// ISO 216 Size, 23.39 × 33.11 inches
		/// </summary>
		public static readonly PdfPageSize A1 = new PdfPageSize(1684, 2384);
		/// <summary>
		/// ISO 216 Size, 16.54 × 23.39 inches
		/// </summary>
		public static readonly PdfPageSize A2 = new PdfPageSize(1191, 1684);
		/// <summary>
		/// ISO 216 Size, 11.70 × 16.54 inches
		/// </summary>
		public static readonly PdfPageSize A3 = new PdfPageSize(842, 1191);
		/// <summary>
		/// ISO 216 Size, 8.27 × 11.69 inches
		/// </summary>
		public static readonly PdfPageSize A4 = new PdfPageSize(595, 842);
		/// <summary>
		/// ISO 216 Size, 5.83 × 8.27 inches
		/// </summary>
		public static readonly PdfPageSize A5 = new PdfPageSize(420, 595);
		/// <summary>
		/// ISO 216 Size, 4.13 × 5.83 inches
		/// </summary>
		public static readonly PdfPageSize A6 = new PdfPageSize(297, 420);
		/// <summary>
		/// ISO 216 Size, 2.91 × 4.13 inches
		/// </summary>
		public static readonly PdfPageSize A7 = new PdfPageSize(210, 297);
		/// <summary>
		/// ISO 216 Size, 2.05 × 2.91 inches
		/// </summary>
		public static readonly PdfPageSize A8 = new PdfPageSize(148, 210);
		/// <summary>
		/// ISO 216 Size, 1.46 × 2.05 inches
		/// </summary>
		public static readonly PdfPageSize A9 = new PdfPageSize(105, 148);
		/// <summary>
		/// ISO 216 Size, 1.01 × 1.46 inches
		/// </summary>
		public static readonly PdfPageSize A10 = new PdfPageSize(73, 105);
		/// <summary>
		/// Europe standard ISO 216, Paper B sizes
		/// </summary>
		public static readonly PdfPageSize B0 = new PdfPageSize(2920, 4127);
		/// <summary>
		/// Europe standard ISO 216, Paper B sizes
		/// </summary>
		public static readonly PdfPageSize B1 = new PdfPageSize(2064, 2920);
		/// <summary>
		/// Europe standard ISO 216, Paper B sizes
		/// </summary>
		public static readonly PdfPageSize B2 = new PdfPageSize(1460, 2064);
		/// <summary>
		/// Europe standard ISO 216, Paper B sizes
		/// </summary>
		public static readonly PdfPageSize B3 = new PdfPageSize(1032, 1460);
		/// <summary>
		/// Europe standard ISO 216, Paper B sizes
		/// </summary>
		public static readonly PdfPageSize B4 = new PdfPageSize(729, 1032);
		/// <summary>
		/// Europe standard ISO 216, Paper B sizes
		/// </summary>
		public static readonly PdfPageSize B5 = new PdfPageSize(516, 729);
		/// <summary>
		/// Architectural Size E: 48.00 × 36.00 inches
		/// </summary>
		public static readonly PdfPageSize ArchE = new PdfPageSize(2592, 3456);
		/// <summary>
		/// Architectural Size D: 36.00 × 24.00 inches
		/// </summary>
		public static readonly PdfPageSize ArchD = new PdfPageSize(1728, 2592);
		/// <summary>
		/// Architectural Size C: 24.00 × 18.00 inches
		/// </summary>
		public static readonly PdfPageSize ArchC = new PdfPageSize(1296, 1728);
		/// <summary>
		/// Architectural Size B: 18.00 × 12.00 inches
		/// </summary>
		public static readonly PdfPageSize ArchB = new PdfPageSize(864, 1296);
		/// <summary>
		/// Architectural Size A: 12.00 × 9.00 inches
		/// </summary>
		public static readonly PdfPageSize ArchA = new PdfPageSize(648, 864);
		/// <summary>
		/// 8.5 x 13 inches
		/// </summary>
		public static readonly PdfPageSize Flsa = new PdfPageSize(612, 936);
		/// <summary>
		/// Half-Letter Size, 5.5 x 8.5 inches
		/// </summary>
		public static readonly PdfPageSize HalfLetter = new PdfPageSize(396, 612);
		/// <summary>
		/// 11 x 17 inches
		/// </summary>
		public static readonly PdfPageSize Letter11x17 = new PdfPageSize(792, 1224);
		/// <summary>
		/// 17 x 11 inches
		/// </summary>
		public static readonly PdfPageSize Ledger = new PdfPageSize(1224, 792);
	}
}
