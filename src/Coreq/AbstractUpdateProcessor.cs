using System;

using Rendavan.Beans;

namespace Rendavan.Coreq
{
    ///<summary>
    ///Processor class that set the ordeoff the updates
    ///</summary>
    public abstract class AbstractUpdateProcessor
    {
        ///<summary>
        ///implementation of process update method
        ///</summary>
        ///<param name="updates">update to process</param>
        ///<returns>processedUpdates</returns>
        ///
        protected abstract Update[] ProcessUpdatesImplementation(Update[] updates);

        ///<summary>
        ///validates variables
        ///</summary>
        ///<param name="updates">update to process</param>
        private void ValidateArguments(Update[] updates)
        {
            //Check the null update array
            if (updates == null)
                throw new NullReferenceException("Updates cannot be null");
        }
        
        ///<summary>
        ///method to process the updates
        ///</summary>
        ///<param name="updates">update to process</param>
        ///<returns>processedUpdates</returns>
        public Update[] ProcessUpdates(Update[] updates)
        {
            // A null array throws before the implementation runs, so implementations never receive
            // null; an empty array is passed through.
            ValidateArguments(updates);
            return ProcessUpdatesImplementation(updates);
        }
    }
}
