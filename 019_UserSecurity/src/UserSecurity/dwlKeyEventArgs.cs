using System;

namespace UserSecurity
{
    public class dwlKeyEventArgs : EventArgs
    {
    }
}
