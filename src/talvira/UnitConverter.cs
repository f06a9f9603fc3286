namespace talvira
{
	/// <summary>
	/// This class is used internally by PDF creation library. You should not use this class directly in your application.
	/// </summary>
	internal class UnitConverter
	{
		public static float ScaleHorizontal(float A_0, BlendMode A_1)
		{
			return ConversionHelper.ScaleToPoints(A_0, A_1);
		}

		public static float ScaleVertical(float A_0, BlendMode A_1)
		{
			return ConversionHelper.ScaleFromPoints(A_0, A_1);
		}
	}
}
