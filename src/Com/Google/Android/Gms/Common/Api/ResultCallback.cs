/*
 * Receives a finished result; R must implement Result, so a Status is available.
 */
using UnityEngine;

namespace Com.Google.Android.Gms.Common.Api {
	public interface ResultCallback<R> where R : Result  {

		void onResult(R arg_Result_1);
		
	}
}
