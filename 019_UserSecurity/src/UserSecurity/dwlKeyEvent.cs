namespace UserSecurity
{
    public delegate void dwlKeyEventHandler(object sender, dwlKeyEventArgs e);
}
