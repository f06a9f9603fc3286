/*
 * Holds two ColorValue references fixed at construction; only the first is exposed, through
 * get_First.
 */
namespace talvira
{
   internal sealed class ObjectPair
   {
      public ObjectPair(ColorValue A_0, ColorValue A_1)
      {
         first = A_0;
         second = A_1;
      }
      public ColorValue get_First()
      {
         return
         first;
      }
      // Fields
      private ColorValue first;
      private ColorValue second;
   }
}
