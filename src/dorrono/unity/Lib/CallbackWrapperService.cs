/*
 * Wraps an (error, data) callback in one of two ways. One version hands the call to
 * UnityThreadHelper's dispatcher. The other keeps a LoadingIndicatorController showing until the
 * callback runs.
 */
using System;
using UnityEngine;

namespace dorrono.unity.Lib{
    public class CallbackWrapperService {

        public Action<Exception, T> WrapDispatcher<T>(Action<Exception, T> action, bool enable = true) {
	        if (!enable) {
	            return action;
	        }
	        

            // The helper is ensured here, on the calling thread, before any result can arrive.
            UnityThreadHelper.EnsureHelper();

            return (err, data) => {
	            UnityThreadHelper.Dispatcher.Dispatch( () => {
	                action(err, data);
	            });
                  
            };
        }
        public Action<Exception, T> WrapLoadingIndicator<T>(Action<Exception, T> action, bool enable = true) {
	        
	        UnityEngine.Debug.Log("CallbackWrapperService.WrapLoadingInidcator(): action: " + action);
	        if ( ! enable ) {
	            return action;
	        }
	        
	        LoadingIndicatorController indicator = UnityEngine.GameObject.FindObjectOfType<LoadingIndicatorController>();
	        
	        if( indicator == null ) {
		        return action;
	        }
	        
	        // The indicator count rises now and falls when the wrapped callback runs. A callback
	        // that is never called leaves the indicator showing, and one called twice lowers the
	        // count twice.
	        indicator.StartIndicator();

	        return (err, data) => {
	            indicator.StopIndicator();
	            action(err, data);
	        };
	        
        }
    }
}
