/*
 * Result exposes a Status through getStatus, and ResultCallback receives a result constrained to
 * Result.
 */
using Com.Google.Android.Gms.Common;

namespace Com.Google.Android.Gms.Common.Api {
        public interface Result {
            Status getStatus();
        }

        public interface ResultCallback<R> where R : Result {
            void onResult(R arg_Result_1);
        }
}
