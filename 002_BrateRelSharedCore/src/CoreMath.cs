namespace BrateRel.Shared.Core
{
   public static class CoreMath
   {
      /// <summary>
      /// Determines the X value at which the passed in Y Intercept would occur.
      /// </summary>
      /// <param name="x1">The x component of the last known point.</param> 
      /// <param name="y1">The y component of the last known point.</param> 
      /// <param name="x2">The x component of the second last known point.</param> 
      /// <param name="y2">The y component of the second last known point.</param>
      /// <param name="yIntercept">The Y-Intercept to search at for the x crossing.</param>
      /// <param name="xIntercept">The x coordinate of the crossing if the y intercept is crossed。</param>
      /// <returns>True if the y intercept is crossed.</returns>
      public static bool DoesYIntercept(int x1, int y1, int x2, int y2, int yIntercept, out int xIntercept)
      {
         // Stays -1 when the height is not crossed.
         xIntercept = -1;
         // Inclusive test, so touching either end point counts as a crossing.
         if (!yIntercept.IsBetween(y1, y2))
         {
            return false;
         }
         
         // A vertical segment crosses at its own x whatever the height.
         if (x1 == x2)
         {
            xIntercept = x1;
         }
         else if (y1 == y2)
         {
            // No Y-Axis delta implied that the given y intercept is valid. Just return the constant x value from the two points.
            xIntercept = x1;
         }
         else
         {
            // Use the point slope form to work out the x axis crossing.
            xIntercept = x1 + (yIntercept - y1) * (x2 - x1) / (y2 - y1);
         }

         return true;
      }
      
   }
}
