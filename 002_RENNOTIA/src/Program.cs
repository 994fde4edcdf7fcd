using System;

namespace RENNOTIA
{
#if WINDOWS || XBOX
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main(string[] args)
        {
          using (ShipGame game = new ShipGame())
          {
            if (args.Length > 0)
            {
              try
              {
                game.StartLevel = int.Parse(args[0]);
              }
              catch (Exception)
              {
               
              }
            }

            game.Run();
          }
        }
    }
#endif
}
