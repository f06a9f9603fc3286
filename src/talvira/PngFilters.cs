/*
 * Removes PNG scanline filtering. Decode cuts the input into scanlines of rowLength plus one
 * bytes, and Transform passes each one to DecodeRow. DecodeRow reads the leading filter type byte
 * and hands the pixel bytes to the matching routine, which writes the unfiltered row into one
 * shared output array. The Up, Average and Paeth routines read the previous row back from that
 * output array, so rows have to be processed top to bottom. The static constructor also wraps
 * encoders for Sub, Up, Average and Paeth in delegates; each encoder writes a filter type byte and
 * then the filtered row, reading the previous raw row from its input. Every routine treats the
 * byte just before the current one in the row as its left neighbour.
 */
using System;

namespace talvira {
	internal partial class PngFilters {

		/// <summary>
		/// rowTransform1, rowTransform2 and rowTransform3 hold delegates to the Sub, Up and Average
		/// encoders ᜉ, ᜈ and ᜇ, created in the static constructor.
		/// </summary>
		private static PngFilters.RowTransform rowTransform1;

		private static PngFilters.RowTransform rowTransform2;

		private static PngFilters.RowTransform rowTransform3;

		private static PngFilters.RowTransform encodePaethRow;

		/// <summary>
		/// The delegate Decode hands to Transform, called once per scanline.
		/// </summary>
		private static PngFilters.RowTransform decodeRow;

		/// <summary>
		/// Removes the row filters from PNG scanline data.
		/// </summary>
		/// <param name = "data">Filtered scanlines, each one starting with its filter type byte.</param>
		/// <param name = "rowLength">Length of each row without the filter type byte.</param>
		/// <returns>The unfiltered rows.</returns>
		public static byte[] Decode(byte[] data, int rowLength) {
			if (data == null)
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("ᚃᚆᚂᚆ ᚁᚂᚄᚅ+ᚂᚈᚇ.ᚆᚊᚉ,ᚆᚊᚋ*ᚃᚏᚍᚏᚅᚏᚉ+ᚂ ᚎ*ᚇᚋᚉᚓᚑ(ᚁᚅᚓᚕᚙ", 6));
			// rowLength counts only the pixel bytes of a row, so zero or a negative value is
			// rejected before anything is allocated.
			if (rowLength <= 0)
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("ᚃᚆᚂᚆ ᚁᚂᚄᚅ+ᚂᚈᚇ.ᚆᚊᚉ,ᚆᚊᚋ*ᚃᚏᚍᚏᚅᚏᚉ+ᚂ ᚎ*ᚇᚋᚉᚓᚑ(ᚁᚅᚓᚕᚙ", 6));
			// The extra byte is the filter type byte at the start of each scanline. For example,
			// rowLength 3 with 8 input bytes gives two scanlines of 4 bytes and 6 output bytes.
			return PngFilters.Transform(data, rowLength + 1, PngFilters.decodeRow, false);
		}

		/// <summary>
		/// Steps through the input one scanline at a time and calls transform for each complete
		/// scanline. Each call writes outputRowLength bytes into the next slot of a single result
		/// array.
		/// </summary>
		private static byte[] Transform(byte[] data, int scanlineLength, PngFilters.RowTransform transform, bool encode) {
			long position = 0L;
			long length = (long)data.Length;
			// Integer division drops a trailing partial scanline. With 9 bytes and scanlineLength
			// 4 there are two rows, and the last byte is neither read nor counted in the result
			// size.
			long rowCount = length / (long)scanlineLength;
			// Decoding drops the filter type byte, so output rows are one byte shorter. Encoding
			// adds that byte, so output rows are one byte longer than the raw rows passed as
			// scanlineLength.
			int outputRowLength = scanlineLength - (encode ? -1 : 1);
			byte[] result = new byte[rowCount * (long)outputRowLength];
			int outputPosition = 0;
			// The loop runs exactly rowCount times, so result is filled completely.
			while (position + (long)scanlineLength <= length) {
				transform(data, position, scanlineLength, result, (long)outputPosition, outputRowLength);
				outputPosition += outputRowLength;
				position += (long)scanlineLength;
			}
			return result;
		}

		/// <summary>
		/// Applies the Paeth predictor to one raw row and writes the filtered row with its filter type byte.
		/// </summary>
		private static void EncodePaethRow(byte[] input, long inputPosition, int rowLength, byte[] output, long outputPosition, int outputLength) {
			// above is the position of the same byte in the previous raw row. It is negative on
			// the first row, where the up and up-left neighbours count as zero.
			long above = inputPosition - (long)rowLength;
			// Filter type 4 is Paeth; it is written before the filtered bytes.
			output[outputPosition] = 4;
			outputPosition++;
			for (int i = 0; i < rowLength; i++) {
				// inputPosition advances with i, so inputPosition minus one is the previous byte
				// of this same row.
				byte left = (i > 0) ? input[inputPosition - 1L] : (byte)0;
				byte up = (above < 0L) ? (byte)0 : input[above];
				byte upLeft = (i == 0 || above < 1L) ? (byte)0 : input[above - 1L];
				// The byte cast wraps the subtraction modulo 256. DecodePaethRow undoes it by
				// adding the same prediction.
				output[outputPosition] = (byte)(input[inputPosition] - PngFilters.PaethPredictor(left, up, upLeft));
				outputPosition++;
				inputPosition++;
				above++;
			}
		}

		/// <summary>
		/// Reads the filter type byte of a scanline and removes the matching filter.
		/// </summary>
		private static void DecodeRow(byte[] input, long inputPosition, int scanlineLength, byte[] output, long outputPosition, int outputLength) {
			// The first byte of each scanline selects the filter. The pixel bytes start one byte
			// later, which is why every case passes inputPosition + 1.
			switch ((PngFilters.FilterType)input[inputPosition]) {
				case PngFilters.FilterType.None:
					PngFilters.CopyRow(input, inputPosition + 1L, scanlineLength, output, outputPosition, outputLength);
					break;
				case PngFilters.FilterType.Sub:
					PngFilters.ᜃ(input, inputPosition + 1L, scanlineLength, output, outputPosition, outputLength);
					break;
				case PngFilters.FilterType.Up:
					PngFilters.ᜂ(input, inputPosition + 1L, scanlineLength, output, outputPosition, outputLength);
					break;
				case PngFilters.FilterType.Average:
					PngFilters.ᜁ(input, inputPosition + 1L, scanlineLength, output, outputPosition, outputLength);
					break;
				case PngFilters.FilterType.Paeth:
					PngFilters.DecodePaethRow(input, inputPosition + 1L, scanlineLength, output, outputPosition, outputLength);
					break;
				default:
					// A filter type byte above 4 matches no case and throws, which ends the whole
					// Decode call.
					throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 11));
			}
		}

		private static void CopyRow(byte[] input, long inputPosition, int scanlineLength, byte[] output, long outputPosition, int outputLength) {
			// Starting at 1 copies scanlineLength - 1 bytes, the pixel bytes without the filter
			// type byte.
			for (int i = 1; i < scanlineLength; i++) {
				output[outputPosition] = input[inputPosition];
				outputPosition++;
				inputPosition++;
			}
		}

		private static void DecodePaethRow(byte[] input, long inputPosition, int scanlineLength, byte[] output, long outputPosition, int outputLength) {
			// Neighbours come from output, where the unfiltered previous row sits directly before
			// the current one. On the first row above is negative, so up and up-left count as
			// zero.
			long above = outputPosition - (long)(scanlineLength - 1);
			for (int i = 0; i < scanlineLength - 1; i++) {
				byte left = (i > 0) ? output[outputPosition - 1L] : (byte)0;
				byte up = (above < 0L) ? (byte)0 : output[above];
				byte upLeft = (i == 0 || above < 1L) ? (byte)0 : output[above - 1L];
				// Adding the prediction reverses the encoder's subtraction modulo 256.
				output[outputPosition] = (byte)(input[inputPosition] + PngFilters.PaethPredictor(left, up, upLeft));
				outputPosition++;
				inputPosition++;
				above++;
			}
		}

		/// <summary>
		/// Sub decoding adds the already decoded byte to the left, so filtered bytes 1, 1, 1 become
		/// 1, 2, 3.
		/// </summary>
		private static void ᜃ(byte[] input, long inputPosition, int scanlineLength, byte[] output, long outputPosition, int outputLength) {
			for (int i = 0; i < scanlineLength - 1; i++) {
				byte left = (i > 0) ? output[outputPosition - 1L] : (byte)0;
				output[outputPosition++] = (byte)(input[inputPosition++] + left);
			}
		}

		/// <summary>
		/// Up decoding adds the decoded byte directly above. On the first row that byte counts as
		/// zero, so the row is copied unchanged.
		/// </summary>
		private static void ᜂ(byte[] input, long inputPosition, int scanlineLength, byte[] output, long outputPosition, int outputLength) {
			long above = outputPosition - (long)(scanlineLength - 1);
			for (int i = 0; i < scanlineLength - 1; i++) {
				byte up = (above < 0L) ? (byte)0 : output[above];
				output[outputPosition++] = (byte)(input[inputPosition++] + up);
				above++;
			}
		}

		/// <summary>
		/// Average decoding adds the floor of the mean of left and up, computed as int so the sum
		/// cannot wrap first. For example, filtered 250 with left 200 and up 100 gives 250 + 150 =
		/// 400, which is stored as 144.
		/// </summary>
		private static void ᜁ(byte[] input, long inputPosition, int scanlineLength, byte[] output, long outputPosition, int outputLength) {
			long above = outputPosition - (long)(scanlineLength - 1);
			for (int i = 0; i < scanlineLength - 1; i++) {
				int left = (i > 0) ? output[outputPosition - 1L] : 0;
				int up = (above < 0L) ? 0 : output[above];
				output[outputPosition++] = (byte)(input[inputPosition++] + (left + up) / 2);
				above++;
			}
		}

		/// <summary>
		/// Sub encoding writes filter type 1, then each raw byte minus the raw byte before it.
		/// </summary>
		private static void ᜉ(byte[] input, long inputPosition, int rowLength, byte[] output, long outputPosition, int outputLength) {
			output[outputPosition++] = (byte)PngFilters.FilterType.Sub;
			for (int i = 0; i < rowLength; i++) {
				byte left = (i > 0) ? input[inputPosition - 1L] : (byte)0;
				output[outputPosition++] = (byte)(input[inputPosition++] - left);
			}
		}

		/// <summary>
		/// Up encoding writes filter type 2, then each raw byte minus the raw byte one row length
		/// earlier in input.
		/// </summary>
		private static void ᜈ(byte[] input, long inputPosition, int rowLength, byte[] output, long outputPosition, int outputLength) {
			long above = inputPosition - (long)rowLength;
			output[outputPosition++] = (byte)PngFilters.FilterType.Up;
			for (int i = 0; i < rowLength; i++) {
				byte up = (above < 0L) ? (byte)0 : input[above];
				output[outputPosition++] = (byte)(input[inputPosition++] - up);
				above++;
			}
		}

		/// <summary>
		/// Average encoding writes filter type 3 and subtracts the same floor mean of the raw left
		/// and up bytes that ᜁ adds back.
		/// </summary>
		private static void ᜇ(byte[] input, long inputPosition, int rowLength, byte[] output, long outputPosition, int outputLength) {
			long above = inputPosition - (long)rowLength;
			output[outputPosition++] = (byte)PngFilters.FilterType.Average;
			for (int i = 0; i < rowLength; i++) {
				int left = (i > 0) ? input[inputPosition - 1L] : 0;
				int up = (above < 0L) ? 0 : input[above];
				output[outputPosition++] = (byte)(input[inputPosition++] - (left + up) / 2);
				above++;
			}
		}

		/// <summary>
		/// Used in Paeth filter encoding and decoding.
		/// </summary>
		/// <param name = "left"></param>
		/// <param name = "up"></param>
		/// <param name = "upLeft"></param>
		/// <returns></returns>
		private static byte PaethPredictor(byte left, byte up, byte upLeft) {
			// The estimate is left + up - upLeft, and the neighbour closest to it wins; ties go to
			// left first, then up. For left 10, up 20 and upLeft 15 the estimate is 15 and the
			// distances are 5, 5 and 0, so upLeft is returned. For left 50, up 40 and upLeft 30
			// the estimate is 60 and left is closest.
			int estimate = left + up - upLeft;
			int distanceLeft = Math.Abs(estimate - left);
			int distanceUp = Math.Abs(estimate - up);
			int distanceUpLeft = Math.Abs(estimate - upLeft);
			if (distanceLeft <= distanceUp && distanceLeft <= distanceUpLeft)
				return left;
			if (distanceUp <= distanceUpLeft)
				return up;
			return upLeft;
		}

		static PngFilters() {
			PngFilters.rowTransform1 = new PngFilters.RowTransform(PngFilters.ᜉ);
			PngFilters.rowTransform2 = new PngFilters.RowTransform(PngFilters.ᜈ);
			PngFilters.rowTransform3 = new PngFilters.RowTransform(PngFilters.ᜇ);
			PngFilters.encodePaethRow = new PngFilters.RowTransform(PngFilters.EncodePaethRow);
			PngFilters.decodeRow = new PngFilters.RowTransform(PngFilters.DecodeRow);
		}

		private delegate void RowTransform(byte[] input, long inputPosition, int scanlineLength, byte[] output, long outputPosition, int outputLength);

		/// <summary>
		/// Values 0 to 4 are the filter type bytes of the PNG format, so a byte read from the data
		/// can be cast straight to this enum.
		/// </summary>
		public enum FilterType {
			None,
			Sub,
			Up,
			Average,
			Paeth
		}
	}
}
