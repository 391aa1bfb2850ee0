/*
 * Exception the AFP wrappers throw when creating a native object fails.
 */
using System;

namespace Quabenor.DesktopSDK.AFP {
    public class AFPException: Exception{
        public AFPException(string ex) : base(ex){
            
        }
    }
}
