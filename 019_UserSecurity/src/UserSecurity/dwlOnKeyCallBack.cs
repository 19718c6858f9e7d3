using System;

namespace UserSecurity
{
    public delegate void dwlOnKeyCallBack(Int32 userdata, Int32 hwnd, Int32 Down, Int32 Key, Int32 Shift);   // Public function type.
}
