using System;

namespace UserSecurity
{
    public class dwlMouseEventArgs : EventArgs
    {
    }
}
