// Stands in for ZXing.Net.Mobile's MobileBarcodeScanner (the camera): Scan waits until the host
// reports what the camera read (Read), or that the scan was cancelled (null).
using System.Threading.Tasks;
using Android.Content;

namespace ZXing.Mobile
{
    public class MobileBarcodeScanner
    {
        static TaskCompletionSource<Result> _pending;

        public MobileBarcodeScanner(Context context) { Context = context; }

        public Context Context { get; }

        public Task<Result> Scan()
        {
            var pending = new TaskCompletionSource<Result>();
            _pending?.TrySetResult(null);
            _pending = pending;
            return pending.Task;
        }

        /// <summary>Hands the text the camera read (null: cancelled) to the waiting scan; false when none waits.</summary>
        public static bool Read(string text, BarcodeFormat format = BarcodeFormat.QR_CODE)
        {
            var pending = System.Threading.Interlocked.Exchange(ref _pending, null);
            return pending != null && pending.TrySetResult(text == null ? null : new Result(text, null, null, format));
        }
    }
}
