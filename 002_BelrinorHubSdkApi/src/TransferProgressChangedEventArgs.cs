using System;

namespace Belrinor.Hub.Sdk.Api
{
    /// <summary>
    /// One instance is reused for a whole download, so handlers should copy values they want to
    /// keep.
    /// </summary>
    public class TransferProgressChangedEventArgs:EventArgs
    {
        private Object _transferedObject;
        public Object TransferedObject
        {
            get
            {
                return _transferedObject;
            }
            // Internal setter: only this assembly can change the object passed through to
            // handlers.
            internal set
            {
                _transferedObject = value;
            }
        }
        /// <summary>
        /// Transferred part of the hub content as a fraction of its size
        /// </summary>
			public double Progress
        {
            get;set;
        }
        /// <summary>
        /// Total bytes of the hub content
        /// </summary>
        /// <value>The size on hub.</value>
			public long SizeOnHub
        {
			get;set;
        }

	
		public TransferProgressChangedEventArgs(object TransferedObject)
        {
            _transferedObject = TransferedObject;	
        }
}
}
