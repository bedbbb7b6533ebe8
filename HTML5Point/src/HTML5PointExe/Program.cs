using System;
using System.Linq;
using System.Windows.Forms;
using ZendaVik.HTML5Point.Interface;

namespace HTML5PointExe
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            // Any failure ends the process with the default exit code 0, the same result the
            // caller sees for a cancelled dialog.
            try
            {
                // Get the argument as parsed from the calling process (HTML5Point.vsto)
                string commandLineParams = Environment.CommandLine;

                // Initiazliedparameters as used to carry out the conversion 
                String[] parameters = commandLineParams.Split('|');
                // Index 0 holds the executable part of the command line, so the caller's values
                // start at index 1 and must arrive in the order settings file, output name, demo
                // flag, output type.
                String pathToSettingsFile = parameters[1];
                String outputFileName =parameters[2];
                // bool.Parse accepts only "True" or "False" in any letter case; anything else
                // throws.
                bool isDemo = bool.Parse(parameters[3]);
                Html5PointInterface.OutPutType outputType = (Html5PointInterface.OutPutType)(Enum.Parse(
                    typeof(Html5PointInterface.OutPutType), parameters[4]));

                HTML5PointSettings settings = (HTML5PointSettings)XmlHandler.DeSerializeAndLoadFromXml(pathToSettingsFile, typeof(HTML5PointSettings));

                Converter convObj = new Converter { HfpSettings = settings, DemoVersion = isDemo, OutputFileName = outputFileName, OutputType = outputType };
            
                // If the modal dialouge return DialogResult of Ok then the 'ExitCode' is set to '1'.  'ExitCode' can be examined at the calling process (HTML5Point.vsto)
                System.Windows.Forms.DialogResult dr = convObj.ShowDialog();      
                // The caller reads this exit code: 1 means the dialog closed with OK, 0 means
                // anything else.
                Environment.ExitCode = dr == DialogResult.OK ? 1 : 0;
            }
            catch
            {
            }
        }
    }
}
