namespace ZENTEFEN.WIN
{
  public static class win_zentefen
  {
    /// <summary>
    /// A client for the saved server and port, or null when the port is not a number.
    /// </summary>
    public static zentefen LoadFromSettings(ServerCfg cfg, string prodName)
    {
      int port;
      if (!int.TryParse(cfg.PortaLocale, out port))
      {
        return null;
      }
      return new zentefen(cfg.ServerLocale, port, prodName);
    }
  }
}
