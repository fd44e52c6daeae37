// Stand-in for Caliburn.Micro 1.x's WindowManager, written from TimeKeeper's callers.
using System;

namespace Caliburn.Micro
{
    public class WindowManager : IWindowManager
    {
        public bool? ShowDialog(object rootModel)
        {
            throw new NotImplementedException();
        }

        public void ShowWindow(object rootModel)
        {
            throw new NotImplementedException();
        }
    }
}
