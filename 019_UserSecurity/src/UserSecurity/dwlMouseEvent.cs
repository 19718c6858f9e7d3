namespace UserSecurity
{
    public delegate void dwlMouseEventHandler(object sender, dwlMouseEventArgs e);
}
