/*
 * Names a list of Boundary objects as its own collection type.
 */
using System.Collections.Generic;

namespace ContourMap
{
    class Boundarys:List<Boundary>
    {
        public Boundarys()
            : base()
        {
         
        }
    }
}
