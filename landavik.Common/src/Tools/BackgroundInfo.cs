/*
 * Carries a one-way cancel flag and a five-argument progress callback between a background job and
 * its caller.
 */
using System;

namespace landavik.Common.Tools
{
    public class BackgroundInfo
    {
        private bool Canceled { get; set; } = false;

        public Action<int, int, int, String, String> Progress;

        public void SetCancel()
        {
            Canceled = true;
        }

        public bool IsCanceled
        {
            get { return Canceled; }
        }
    }
}
