/*
 * Turns a series of per-slide XML descriptions into one HTML5 player page and a support folder
 * beside it. CreatePlayerOutline must run first: it clears the per-output state, copies the player
 * scripts and images into the folder and saves a page that holds only the player shell.
 * ConvertSlide is then called once per slide, in order. Each call reopens the saved page and
 * appends one slide block under the "resizer" div. It also adds that slide's entries to the
 * animation schedule and background strings, and to the notes string when notes are on, all held
 * in fields. When the slide number reaches SlidesCount, CompleteConversion writes the collected
 * text styles, rotation classes, embedded fonts, schedule and global player variables into the
 * page. AddDoctypeToOutput can then put the doctype in front.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Reflection;
using System.Text;
using ZendaVik.DopPowerXmlCreator;
using ZendaVik.Log;
using ZendaVik.Html5Creator;
using System.IO;
using System.Diagnostics;
namespace ZendaVik.HTML5PointConverter
{
  internal class Conversion
  {
    /// <summary>
    /// One logger for the class, named from the declaring type. Every call below sits inside an
    /// IsDebugEnabled check, so errors and info lines are written only when debug logging is on.
    /// </summary>
    private static readonly LogHelper LogHelper = new LogHelper(MethodBase.GetCurrentMethod().DeclaringType.ToString());
    /// <summary>
    /// Flat list of five-entry records, one record per embedded font name: the name, then "t" or
    /// "f" flags for regular, bold, italic and bold-italic. FontCollectionCreator fills it and
    /// CompleteConversion walks it in steps of five. Entries are added only in groups of five and
    /// removed only by Clear, so its length is always a multiple of five.
    /// </summary>
    private readonly List<string> _listFontDetails;
    /// <summary>
    /// Numbers the sound clips of animation effects. FindEffectName names each converted clip "a"
    /// plus this value and then increments it, so the clips of one output are a0, a1, ... across
    /// all slides.
    /// </summary>
    private int _animationAudioFilesCount;
    /// <summary>
    /// Distinct text formats in first-use order. A format's index i becomes its CSS class "pre" +
    /// i: TextStyleClass assigns it during slide conversion and CompleteConversion writes the
    /// matching rule.
    /// </summary>
    private readonly List<Format> _textFieldFormatList;
    /// <summary>
    /// Distinct rotation angles with their class names. EqualityCheckerForRotationAngle fills it
    /// and CompleteConversion turns each entry into a transform rule.
    /// </summary>
    private readonly List<TextFieldFormatForRotation> _textFieldFormatListForRotation = new List<TextFieldFormatForRotation>();
    /// <summary>
    /// 1-based number of the slide being converted. ConvertSlide derives it from the page, and the
    /// id, schedule and media-name builders all read it.
    /// </summary>
    private int _slideNo;
    /// <summary>
    /// Schedule entries of all converted slides joined as "s1:{...},s2:{...},". It is null until
    /// the first slide. CompleteConversion trims the final comma and wraps the text as the script
    /// object anima.
    /// </summary>
    private string _animationString;
    /// <summary>
    /// Comma-separated background file numbers, one per slide. The leading 0 fills index 0 so that
    /// slide n's number sits at index n of the gv.i array. Example: four slides where slide 3
    /// reuses slide 1's background give "0,1,2,1,4,".
    /// </summary>
    private string _background = "0,";
    /// <summary>
    /// Opening of the notes object literal. ConvertSlide appends ",s&lt;n&gt;:" plus a quoted
    /// string for each slide that has notes, and CompleteConversion adds the closing brace, e.g.
    /// {s0:0,s2:"Intro"}.
    /// </summary>
    private string _notes = "{s0:0";
    /// <summary>
    /// Font source for FontNameAndStyle, which treats a face as embeddable only when this
    /// collection returns a non-null entry for it. CompleteConversion also hands it to the font
    /// helper at its end.
    /// </summary>
    public readonly Presentation ObjPresentation = new Presentation();

    public Conversion() {
      _listFontDetails = new List<string>();
      _textFieldFormatList = new List<Format>();
    }
    /// <summary>
    /// The start event is raised just before a video or audio file is converted and the end event
    /// just after. When the conversion throws, the catch in the shape processors skips the end
    /// event.
    /// </summary>
    public event OnMediaConversionEndEventStatusDelegate OnMediaConversionEnd;
    public event OnMediaConversionStartEventStatusDelegate OnMediaConversionStart;
    /// <summary>
    /// Raised after each shape of a slide with (slide number, shapes done, shape total), or once
    /// with -1, -1 for a slide that has no shapes.
    /// </summary>
    public event OnSlideXmlConversionProgressEventStatusDelegate OnSlideXmlConversionProgress;

    /// <summary>
    /// Read throughout conversion. ShowNotes must keep the value it had when the outline was built,
    /// because CompleteConversion casts the result of looking up the "panel" div and walks into it.
    /// </summary>
    public Html5ConverterSettings Settings { private get; set; }
    /// <summary>
    /// Full path of the page. The support folder takes its path minus the last five characters, so
    /// the path is expected to end in a five-character extension such as ".html".
    /// </summary>
    public string OutputHtmlFile { get; set; }
    /// <summary>
    /// Total slide count. When the current slide number equals it, ConvertSlide completes the page.
    /// Its digit count also sizes the go-to box in the toolbar.
    /// </summary>
    public int SlidesCount { private get; set; }
    /// <summary>
    /// Static, so all instances share the folder of the most recent outline. Slide backgrounds and
    /// shape images are copied under it.
    /// </summary>
    public static string OutputHtmlFolder { get; private set; }
    private string FileName { get; set; }
    /// <summary>
    /// File name with spaces turned into %20. It is the relative URL prefix for everything in the
    /// support folder, e.g. "My Deck.html" gives "My%20Deck/jquery.js".
    /// </summary>
    private string Address { get; set; }

    /// <summary>
    /// Starts a new output. It clears state, creates the support folder next to the page, copies
    /// the player files into it and saves a page holding only the shell: loading panel, toolbar,
    /// side panels, an empty "resizer" div and the optional notes panel. ConvertSlide and
    /// CompleteConversion depend on the ids set here, above all "player", "resizer" and the notes
    /// chain.
    /// </summary>
    public void CreatePlayerOutline() {
      if (LogHelper.Logger.IsDebugEnabled == true) {
        LogHelper.Logger.Debug("o/p filename: " + OutputHtmlFile);
      }
      // A new output keeps nothing of an earlier output's schedule, backgrounds, notes, formats
      // and fonts.
      _animationString = null;
      _background = "0,";
      _notes = "{s0:0";
      _animationAudioFilesCount = 0;
      _listFontDetails.Clear();
      _textFieldFormatList.Clear();
      _textFieldFormatListForRotation.Clear();
      // Drops the last five characters of the page path, e.g. "C:\out\My Deck.html" gives the
      // folder "C:\out\My Deck".
      OutputHtmlFolder = OutputHtmlFile.Substring(0, OutputHtmlFile.Length - 5);
      FileName = Path.GetFileNameWithoutExtension(OutputHtmlFile);
      // Writes the combined path back into the shared static. OptimizePngFile also reads it to
      // locate the compressor.
      Html5ConverterConstants.SupportFilePath = Path.Combine(Html5Converter.InstallFolderPath, Html5ConverterConstants.SupportFilePath);
      if (FileName != null) Address = FileName.Replace(" ", "%20");

      // An existing folder is reused as it is; files from an earlier output stay unless they are
      // overwritten below.
      if (Directory.Exists(OutputHtmlFolder) == false) {
        Directory.CreateDirectory(OutputHtmlFolder);
      }

      if (LogHelper.Logger.IsDebugEnabled == true) {
        LogHelper.Logger.Debug("Created new output folder, filePath: " + OutputHtmlFolder);
      }
      //copy support files
      try {
        // Each copy overwrites its target. If any file is missing, the error is logged and
        // rethrown, so the page is not written and the files after it are not copied.
        File.Copy(Path.Combine(Html5ConverterConstants.SupportFilePath, "animation.js"), Path.Combine(OutputHtmlFolder, "animation.js"), true);
        File.Copy(Path.Combine(Html5ConverterConstants.SupportFilePath, "script.js"), Path.Combine(OutputHtmlFolder, "script.js"), true);
        File.Copy(Path.Combine(Html5ConverterConstants.SupportFilePath, "jquery.js"), Path.Combine(OutputHtmlFolder, "jquery.js"), true);
        File.Copy(Path.Combine(Html5ConverterConstants.SupportFilePath, "pre.gif"), Path.Combine(OutputHtmlFolder, "pre.gif"), true);
        File.Copy(Path.Combine(Html5ConverterConstants.SupportFilePath, "pre.png"), Path.Combine(OutputHtmlFolder, "pre.png"), true);
        File.Copy(Path.Combine(Html5ConverterConstants.SupportFilePath, "arrow.png"), Path.Combine(OutputHtmlFolder, "arrow.png"), true);
        File.Copy(Path.Combine(Html5ConverterConstants.SupportFilePath, "side1.png"), Path.Combine(OutputHtmlFolder, "side1.png"), true);
        File.Copy(Path.Combine(Html5ConverterConstants.SupportFilePath, "side11.png"), Path.Combine(OutputHtmlFolder, "side11.png"), true);
        File.Copy(Path.Combine(Html5ConverterConstants.SupportFilePath, "side2.png"), Path.Combine(OutputHtmlFolder, "side2.png"), true);
        File.Copy(Path.Combine(Html5ConverterConstants.SupportFilePath, "side21.png"), Path.Combine(OutputHtmlFolder, "side21.png"), true);
        if (LogHelper.Logger.IsDebugEnabled == true) {
          LogHelper.Logger.Debug("successfully copied support files, filePath: " + OutputHtmlFolder);
        }
      } catch (Exception ex) {
        if (LogHelper.Logger.IsDebugEnabled == true) {
          LogHelper.Logger.Error("Copying support files, File not found exception, filePath: " + ex);
        }
        throw;
      }
      //create player html
      //html
      Html openHtml = new Html();
      //head
      //title
      openHtml.Head.Nodes.Add(new Title { Value = FileName });

      openHtml.Head.Nodes.Add(new Meta { Name = "description", Content = FileName });
      openHtml.Head.Nodes.Add(new Meta { Name = "keywords", Content = FileName + ",HTML5 SlideShow, HTML5 Presentation, HTML5Point Converter, ZendaVik" });
      openHtml.Head.Nodes.Add(new Meta { Name = "author", Content = "HTML5Point" });
      openHtml.Head.Nodes.Add(new Meta { Httpequiv = "content-type", Content = "text/html;charset=UTF-8" });
      // The viewport meta fixes the scale at 1 and turns off user zoom on mobile browsers.
      openHtml.Head.Nodes.Add(new Meta { Name = "viewport", Content = "width=device-width, initial-scale=1, maximum-scale=1, user-scalable=0" });
      openHtml.Head.Nodes.Add(new Meta { Name = "apple-mobile-web-app-capable", Content = "yes" });

      // Script paths are relative to the page, so the page has to stay beside its support folder.
      // The value ";" gives each script element a body.
      openHtml.Head.Nodes.Add(new Script { Src = Address + "/jquery.js", Type = "text/javascript", Value = ";" });
      openHtml.Head.Nodes.Add(new Script { Src = Address + "/animation.js", Type = "text/javascript", Value = ";" });
      openHtml.Head.Nodes.Add(new Script { Src = Address + "/script.js", Type = "text/javascript", Value = ";" });
      // SCORM mode adds two more scripts under the names in the constants, without the folder
      // prefix. It also sets an unload handler on the body and, at completion, a loadSCO start.
      if (Settings.ScormOutput == true) {
        openHtml.Head.Nodes.Add(new Script { Src = Html5ConverterConstants.ScormScriptName, Type = "text/javascript", Value = ";" });
        openHtml.Head.Nodes.Add(new Script { Src = Html5ConverterConstants.ScormScriptApiWrapperName, Type = "text/javascript", Value = ";" });
      }
      // FromArgb reads the setting as an ARGB value. Only R, G and B reach the CSS rgb(), so the
      // alpha byte has no effect.
      Color bgcolor = Color.FromArgb((int)Settings.BackgroundColor);

      //body
      openHtml.Body.Id = "bodyid";
      // Besides the background color, the body style fills the window, hides overflow, and turns
      // off text selection and the tap highlight in each browser prefix.
      openHtml.Body.Style = "background-color:rgb(" + bgcolor.R + "," + bgcolor.G + "," + bgcolor.B + ");height:100%;width:100%;overflow:hidden;margin:0px;user-select: none;-khtml-user-select: none;-ms-user-select: none;-o-user-select: none;-webkit-user-select: none;-moz-user-select: none;-webkit-tap-highlight-color:rgba(0,0,0,0);";
      openHtml.Body.Onkeydown = "keychanger(event)";
      if (Settings.ScormOutput == true) {
        openHtml.Body.Onunload = "return unloadSCO('incomplete')";
      }

      //player
      Div divPlayer = new Div {
        Id = "player",
        Style = "height:0px; width:0px;"
      };
      //middle loading image & step no.
      Div divPre = new Div {
        Id = "idpre",
        Style = "z-index:1000;height:100%;width:100%;color:white;"
      };
      //loading image
      Img imgPre = new Img {
        Id = "play",
        Src = Address + "/pre.png",
        Style = "display:none;height:200px;width:200px;cursor:pointer;position:absolute;",
        Alt = "click to begin",
        Onclick = "fnPre()"
      };
      divPre.Nodes.Add(imgPre);
      // The player div is a zero-size container. The loading panel, toolbar, side panels, resizer
      // and notes panel are added to it in that order.
      divPlayer.Nodes.Add(divPre);
      //tool bar
      Div divToolbar = new Div {
        Id = "toolbar",
        Style = "height:50px;bottom:0px;width:100%;z-index:50;overflow:hidden;"
      };
      //div1
      Div divToolbarDiv = new Div {
        Id = "ddiv",
        Style = "height:50px;width:100%;opacity:1;"
      };
      //progress bar
      Div divProgress = new Div {
        Id = "progress",
        Style = "padding:0px;height:11px;width:250px;bottom:18px;left:10px;background-color:#ecebeb;border:1px solid #cccccc;-webkit-border-radius:2px;-moz-border-radius:2px;border-radius:2px;-moz-transform-origin: 0 0;-o-transform-origin: 0 0; -webkit-transform-origin: 0 0; -ms-transform-origin: 0 0;opacity:0;"
      };
      // The progress fill starts at width 0 through the #Bar rule written in CompleteConversion. A
      // non-breaking space keeps it from being empty.
      Div divBar = new Div {
        Id = "Bar",
        Value = "\u00A0"
      };
      divProgress.Nodes.Add(divBar);
      Div divTime = new Div {
        Style = "left: 11px;top: 5px;font-size: 12px;color: #999999;font-family: Arial;",
        Id = "time"
      };
      Span divTimes = new Span {
        Id = "times",
        Style = "font-weight:bold; color: #525151;",
        Value = "00:00"
      };
      divTime.Nodes.Add(divTimes);
      divToolbarDiv.Nodes.Add(divTime);
      divToolbarDiv.Nodes.Add(divProgress);
      //div2
      Div divToolbarButtons = new Div {
        Id = "buttonDiv",
        Style = "width:50px;height:50px;opacity:0;"
      };
      // With desktop buttons off, the div holds only a non-breaking space. Otherwise the next,
      // play and prev buttons all take their sprites from arrow.png, placed by the .next and .prev
      // rules written in CompleteConversion.
      if (Settings.ShowDesktopNavigationButton) {
        Div divNextButton = new Div {
          Onclick = "next()",
          Class = "next",
          Style = "background-image: url(" + Address + "/arrow.png)",
          Value = "\u00A0"
        };
        divToolbarButtons.Nodes.Add(divNextButton);
        Div divPlayButton = new Div {
          Onclick = "playt()",
          Id = "playB",
          Style = "background-repeat: no-repeat; background-position: -1px 0px;top: 0px;right: 0px;width: 48px;height: 50px;cursor: pointer;background-image: url(" + Address + "/arrow.png)",
          Value = "\u00A0"
        };
        divToolbarButtons.Nodes.Add(divPlayButton);
        Div divPrevButton = new Div {
          Onclick = "prev()",
          Class = "prev",
          Style = "background-image: url(" + Address + "/arrow.png)",
          Value = "\u00A0"
        };
        divToolbarButtons.Nodes.Add(divPrevButton);
      } else {
        divToolbarButtons.Value = "\u00A0";
      }
      divToolbarDiv.Nodes.Add(divToolbarButtons);
      //statusbar
      Div divStatus = new Div {
        Id = "status",
        Title = "goto"
      };
      // Shows "/ N" after the go-to box, e.g. "/ 12".
      Div divStatusTotal = new Div {
        Id = "statustotal",
        Value = "/ " + SlidesCount
      };
      Input inputCurrent = new Input {
        Type = "text",
        Id = "current",
        Onkeypress = "EnterCurrent(event)"
      };
      // Sizes the go-to box by the number of digits in the slide count: 8px more input width and
      // 16px more box width per digit. Example: 12 slides have two digits, so the input is 18px
      // wide and accepts at most 2 characters. Counts of four or more digits match no case and get
      // only the shared styles appended below.
      switch (SlidesCount.ToString(CultureInfo.InvariantCulture).Length) {
        case 1:
          inputCurrent.Style = "width:10px;top:3px;font-size:14px;height:16px;";
          divStatusTotal.Style = "top:1px;left:16px;font-size:14px;";
          divStatus.Style = "width:34px;height:21px;";
          inputCurrent.Maxlength = "1";
          break;
        case 2:
          inputCurrent.Style = "width:18px;top:3px;font-size:14px;height:16px;";
          divStatusTotal.Style = "top:1px;left:24px;font-size:14px;";
          divStatus.Style = "width:50px;height:21px;";
          inputCurrent.Maxlength = "2";
          break;
        case 3:
          inputCurrent.Style = "width:26px;top:3px;font-size:14px;height:16px;";
          divStatusTotal.Style = "top:1px;left:32px;font-size:14px;";
          divStatus.Style = "width:66px;height:21px;";
          inputCurrent.Maxlength = "3";
          break;
      }

      divStatus.Style = divStatus.Style + "bottom: 13px;right: 10px;-webkit-border-radius: 3px;-moz-border-radius: 3px;border-radius: 3px;font-family: Arial;color: #666666;background-color: #ecebeb;border: 1px solid #cccccc;line-height: 20px;";
      inputCurrent.Style = inputCurrent.Style + "-webkit-border-radius: 2px;-moz-border-radius: 2px;border-radius: 2px;margin-left: 1px;padding: 0;border-width: 0px;background-color: #FFFFFF;border-top: 1px solid #e9e7e7;font-family: Arial;color: #666666;-moz-box-sizing: content-box;-webkit-box-sizing: content-box;box-sizing: content-box;";

      divStatus.Nodes.Add(divStatusTotal);
      divStatus.Nodes.Add(inputCurrent);
      divToolbarDiv.Nodes.Add(divStatus);
      // The notes button calls sHp(). It exists only together with the notes panel built further
      // down under the same setting.
      if (Settings.ShowNotes) {
        Button notesButton = new Button {
          Id = "notesButton",
          Onclick = "sHp()",
          Style = "background-color:White; right:65px; top:12px; position:absolute; border-radius: 5px;"
        };
        B italic = new B {
          Value = "notes"
        };
        notesButton.Nodes.Add(italic);
        divToolbarDiv.Nodes.Add(notesButton);
      }
      divToolbar.Nodes.Add(divToolbarDiv);
      divPlayer.Nodes.Add(divToolbar);
      //left extra panel iprev and image side panel in
      Div divIprev = new Div {
        Style = "width:70px;display:none;overflow:hidden;z-index:30;",
        Id = "iprev"
      };
      Div divIprevId = new Div {
        Style = "height:100%;width:100%;",
        Id = "iprevid"
      };
      Img imgIprevi = new Img {
        Style = "left:0px;",
        Id = "iprevi",
        Src = Address + "/side1.png",
        Onclick = "prev()"
      };
      // Each side panel holds a clickable arrow image, prev() on the left and next() on the right,
      // and a second image of zero size. Both panels start with display:none.
      divIprevId.Nodes.Add(imgIprevi);
      Img imgIprev = new Img {
        Style = "height:0px;width:0px;",
        Src = Address + "/side11.png"
      };
      divIprevId.Nodes.Add(imgIprev);
      divIprev.Nodes.Add(divIprevId);
      divPlayer.Nodes.Add(divIprev);
      //right extra panel iNext and image side panel out
      Div divInext = new Div {
        Style = "width:70px;right:0px;display:none;overflow:hidden;z-index:30;",
        Id = "inext"
      };
      Div divInextId = new Div {
        Style = "height:100%;width:100%;",
        Id = "inextid"
      };
      Img imgInexti = new Img {
        Style = "left:0px;",
        Src = Address + "/side2.png",
        Id = "inexti",
        Onclick = "next()"
      };
      divInextId.Nodes.Add(imgInexti);
      Img imgInext = new Img {
        Style = "height:0px;width:0px;",
        Src = Address + "/side21.png"
      };
      divInextId.Nodes.Add(imgInext);
      divInext.Nodes.Add(divInextId);
      divPlayer.Nodes.Add(divInext);
      //resizer
      Div divResizer = new Div {
        Id = "resizer",
        Value = " "
      };
      // ConvertSlide appends slide blocks here, one per call, so the child count of this div is
      // the number of slides converted so far. Nothing else is added to it until
      // CompleteConversion adds the loading div after the last slide.
      divPlayer.Nodes.Add(divResizer);
      //notes
      if (Settings.ShowNotes) {
        // CompleteConversion walks the chain panel, unnamed div, notepanel, unnamed div,
        // notesVault, script partly by child position, so this nesting and order must not change.
        // The script starts as "var notes = " and receives the notes object at the end.
        Div divPanel = new Div {
          Id = "panel",
          Style = "left:0px; top:0px; height:100%; width:250px; display:none;"
        };
        Div divPanel2 = new Div {
          Style = "left:0px; top:0px; height:100%; width:100%;  background-color:Silver;"
        };
        Div divnotepanel = new Div {
          Id = "notepanel",
          Style = "left:0px; top:0px; height:100%; width:100%;"
        };
        Div divNotepane2 = new Div {
          Style = "left:0px; top:0px; height:100%; width:100%;"
        };
        Div noteDisplay = new Div {
          Id = "noteDisplay",
          Style = "left:0px; top:0px; height:100%; width:100%; font-family:cursive; background-color:#ffffff; border-radius: 5px; border-right-style:solid;border-right-width:1px; border-right-color:Black; overflow-y: auto; overflow-x: hidden;",
          Value = "\u00A0"
        };

        Div notesVault = new Div {
          Id = "notesVault",
          Style = "display:none;"
        };
        Script notesScript = new Script {
          Value = "var notes = ",
          Type = "text/javascript"
        };
        notesVault.Nodes.Add(notesScript);
        divNotepane2.Nodes.Add(noteDisplay);
        divNotepane2.Nodes.Add(notesVault);
        divnotepanel.Nodes.Add(divNotepane2);
        divPanel2.Nodes.Add(divnotepanel);
        divPanel.Nodes.Add(divPanel2);
        divPlayer.Nodes.Add(divPanel);
      }
      openHtml.Body.Nodes.Add(divPlayer);
      //dynamically added styleTextStyleClass and styleTextStyleClassWithDc0AndDc1 into head after all slides are done
      openHtml.Save(OutputHtmlFile);
    }

    /// <summary>
    /// Adds one slide to the saved page. Returns 1 when it was the last slide and the page was
    /// completed, 0 otherwise, or -1 if cancellation was seen between shapes, in which case this
    /// slide is not saved. It must follow CreatePlayerOutline and be called in slide order, because
    /// the slide number comes from the page itself.
    /// </summary>
    public int ConvertSlide(string slideXmlFilePath) {
      //open HTML
      Html openHtml = new Html();
      // The page is reloaded from disk on every call, so the file is the only state of the HTML
      // between slides.
      openHtml.Open(OutputHtmlFile);
      if (LogHelper.Logger.IsDebugEnabled == true) {
        LogHelper.Logger.Debug("ConvertSlide START, slideXmlFilePath: " + slideXmlFilePath);
      }
      //open XML
      Slide readXml = new Slide();
      // Any load error is rethrown as a plain Exception carrying only the message, so callers
      // cannot tell kinds of failure apart by type.
      try {
        readXml.Open(slideXmlFilePath);
      } catch (Exception ex) {
        if (LogHelper.Logger.IsDebugEnabled == true) {
          LogHelper.Logger.Error("error in opening xml: " + ex.Message);
        }
        throw new Exception(ex.Message);
      }
      // Each slide overwrites the shared size, so CompleteConversion uses the values of the last
      // converted slide for the .SC rule, for gv and for placing the loading image.
      Html5Converter.PresentationHeight = readXml.Height;
      Html5Converter.PresentationWidth = readXml.Width;
      Div divResizer = (Div)openHtml.Body.GetNodeById("player").GetNodeById("resizer"); //used to append additional node for slides

      // This must be set before the schedule call below, which reads it. Example: after two slides
      // the resizer has two children, so this call converts slide 3.
      _slideNo = divResizer.Nodes.Count + 1; //used in during conversion to convert slide number(eg: s2) into integer
      // Appends an entry left open at its end, such as
      // "s3:{t:{...},g:0,a:0,f:0,c:{i:2,c0:{...},c1:{...}". The block after the shape loop closes
      // it.
      _animationString += CreateAnimationStringFromDopSequence(readXml.TimeLine, readXml.Transition);
      if (LogHelper.Logger.IsDebugEnabled == true) {
        LogHelper.Logger.Info("Completed CreateAnimationStringFromDopSequence(TimeLine, Transition)");
      }

      // Slide blocks are named "s<n>s0", e.g. "s3s0", and use the SC class, which sizes them to
      // the presentation and starts them hidden.
      Div divSlide = new Div();
      divSlide.Id = "s" + _slideNo + "s0";
      divSlide.Class = "SC";
      // The first child of every slide block is an image element with no src set here.
      Img imgBgImage = new Img();
      //converting backpath into integer for faster schedule conversion
      _background += CheckBackgroundRedundancy(_slideNo, readXml.BackgroundImgPath) + ",";

      divSlide.Nodes.Add(imgBgImage);
      divResizer.Nodes.Add(divSlide);

      //add shapedivs
      for (int i = 0; i < readXml.Shapes.Count; i++) {
        if (Html5Converter.CancelConversionFlag == true) {
          return -1;
        }
        Shape shape = readXml.Shapes[i];
        if (LogHelper.Logger.IsDebugEnabled == true) {
          LogHelper.Logger.Info("Slide: " + _slideNo + " Shape: " + (i + 1) + " type: " + shape.Type);
        }
        // The shape div is appended to the slide before dispatch, because every Process method
        // finds it as the slide's last child. The word and paragraph divs those methods add to the
        // slide come after it.
        Div divShape = new Div();
        // Shape ids combine slide and shape, e.g. "s3s7". The "c", "p" and "b" ids built by the
        // processors extend this id.
        divShape.Id = "s" + _slideNo + "s" + shape.Id;
        divShape.Style = String.Format("top:{0}px;left:{1}px;height:{2}px;width:{3}px;", shape.Image.Top, shape.Image.Left, shape.Image.Height, shape.Image.Width);
        // A linked shape gets a pointer cursor, the hwr call from HyperlinkClickHandler and the
        // RListener/AListener hover calls used for every clickable element.
        if (!String.IsNullOrEmpty(shape.HyperLink)) {
          if (LogHelper.Logger.IsDebugEnabled == true) {
            LogHelper.Logger.Info("hyperlink found");
          }
          divShape.Style = divShape.Style + "cursor:pointer;";
          divShape.Onclick = HyperlinkClickHandler(shape.HyperLink);
          divShape.Onmouseover = "RListener()";
          divShape.Onmouseout = "AListener()";
        }
        divSlide.Nodes.Add(divShape);
        switch (shape.Type) {
          case ShapeType.Image:
            //if a single image is to be animated and it has either no text or position equal to no text, 
            //don't need to add a div for entire shape. It is div is not added nor animation name appended
            ProcessShapeTypeImage(openHtml, shape);
            break;
          case ShapeType.Video:
            ProcessShapeTypeVideo(openHtml, shape);
            break;
          case ShapeType.Audio:
            ProcessShapeTypeAudio(openHtml, shape);
            break;
          case ShapeType.ImageWithText:
            // Text effects keep the text inside the shape's own wrapper. Shape or ShapeAndText
            // effects move it into a separate "p1" block. ParagraphText effects give each
            // paragraph its own block. Any other value leaves only the bare shape div.
            if (shape.EffectAppliedTo == EffectAppliedTo.Text || string.IsNullOrEmpty("" + shape.EffectAppliedTo)) {
              ProcessShapeTypeImageWithText(openHtml, shape);
            } else if (shape.EffectAppliedTo == EffectAppliedTo.Shape || shape.EffectAppliedTo == EffectAppliedTo.ShapeAndText) {
              ProcessShapeTypeImageWithTextEffectOnShapeOrText(openHtml, shape);
            } else if (shape.EffectAppliedTo == EffectAppliedTo.ParagraphText) {
              ProcessShapeTypeImageWithTextEffectOnParagraphText(openHtml, shape);
            }
            break;
          case ShapeType.Text:
            ProcessShapeTypeTextOnly(divShape, shape);
            break;
        }
        if (OnSlideXmlConversionProgress != null) {
          //update completion percentage
          OnSlideXmlConversionProgress(_slideNo, i + 1, readXml.Shapes.Count);
        }
        // Pauses the thread for as many milliseconds as the slide has shapes, once per shape. On a
        // 40-shape slide each shape adds 40 ms, 1.6 s in all.
        System.Threading.Thread.Sleep(readXml.Shapes.Count);
      }
      // Closes this slide's schedule entry. An entry without effect groups arrives complete, so
      // its final "}" is replaced by "},", e.g. "...,c:0}" becomes "...,c:0},". Otherwise "}},"
      // closes the open c object and the slide object.
      if (readXml.TimeLine.DopSequence.EffectGroups.Count == 0) {
        _animationString = _animationString.Remove(_animationString.Length - 1) + "},";
      } else {
        _animationString += "}},";
      }
      // Gives listeners one progress call even for a slide without shapes, where the loop above
      // raised none.
      if (OnSlideXmlConversionProgress != null && readXml.Shapes.Count == 0) {
        OnSlideXmlConversionProgress(_slideNo, -1, -1);
      }
      if (LogHelper.Logger.IsDebugEnabled == true) {
        LogHelper.Logger.Info("Shape details added successfully");
      }

      // Notes made only of spaces add no entry. Other notes are escaped, so quotes and line breaks
      // cannot end the JavaScript string early.
      if (Settings.ShowNotes == true) {
        string noteString = readXml.Notes;
        if (noteString.Trim(' ') != "") _notes += ",s" + _slideNo + ":\"" + EscapeJsString(noteString) + "\"";
      }
      // The last slide completes the page before it is saved, so the completion output is written
      // in the same save.
      if (_slideNo == SlidesCount) {
        CompleteConversion(openHtml);
        openHtml.Save(OutputHtmlFile);
        return 1;
      } else {
        openHtml.Save(OutputHtmlFile);
        return 0;
      }
    }

    /// <summary>
    /// Runs once, after the last slide, on the open page. It writes the gv globals, the notes
    /// object, two style blocks, the loading image, the font preload div and the script that starts
    /// the player with the schedule. The text and font styles come from the lists filled while the
    /// slides were converted.
    /// </summary>
    private void CompleteConversion(Html openHtml) {
      if (LogHelper.Logger.IsDebugEnabled == true) {
        LogHelper.Logger.Info("CompleteConversion START");
      }
      Div divPlayer = (Div)openHtml.Body.GetNodeById("player");
      Div divResizer = (Div)divPlayer.GetNodeById("resizer");

      //global player variables
      Script scriptGlobalVariables = new Script {
        Type = "text/javascript",
        Value = "var gv={w:0,h:0,t:" + divResizer.Nodes.Count + ",a:'" + Address + "',v:0,sh:" + Html5Converter.PresentationHeight
                + ",sw:" + Html5Converter.PresentationWidth + ",s:" + (Settings.ScormOutput ? 1 : 0) + ",i:[" + _background.TrimEnd(',')
                + "],f:" + (Settings.FitToWindow ? 0f : Settings.OutputWindowScale / 100f) + ",r:1,p:0};gBD();"
      };
      // gv is built before the loading div is added below, so t counts slide blocks only. f is 0
      // for fit to window, else the scale as a fraction, e.g. 75 gives 0.75. i is the background
      // array, e.g. [0,1,2,1]. gBD() is called right after the object is defined.
      openHtml.Head.Nodes.Add(scriptGlobalVariables);
      if (Settings.ShowNotes) {
        Div divPanel = (Div)divPlayer.GetNodeById("panel");
        Div divPanel2 = (Div)divPanel.Nodes[0];
        Div divNotePanel = (Div)divPanel2.GetNodeById("notepanel");
        Div divNotePanel2 = (Div)divNotePanel.Nodes[0];
        Div notesVault = (Div)divNotePanel2.GetNodeById("notesVault");
        Script notesScript = (Script)notesVault.Nodes[0];
        // Closes the object begun in _notes, giving for instance var notes = {s0:0,s2:"..."}.
        notesScript.Value = notesScript.Value + _notes + "}";
      }
      if (LogHelper.Logger.IsDebugEnabled == true) {
        LogHelper.Logger.Info("added scriptDynamicAddCode");
      }

      //head
      string dynamicStyleForTextStyleClass = ".SC{height: " + Html5Converter.PresentationHeight + "px;width: " + Html5Converter.PresentationWidth + "px;display: none;}";
      // .SC gives every slide block the last slide's size. The fixed rules make every div, canvas
      // and pre absolutely positioned and every img fill its parent, which the left/top offsets on
      // the generated elements rely on.
      string styleForTextStyleClassWithDc0AndDc1 = ".DC1{top: 0px;left: 0px;height: 100%;width: 100%;opacity: 1;}.DC0{top: 0px;left: 0px;height: 100%;width: 100%;opacity: 0;}::selection{background-color: transparent;}::-moz-selection{}"
                                                   + "canvas{position: absolute;}div{position: absolute;}pre{position: absolute;margin: 0px;-ms-transform-origin: 0 0;-webkit-transform-origin: 0 0;-moz-transform-origin: 0 0;-o-transform-origin: 0 0;}img{position: absolute;width: 100%;height: 100%;left: 0px;top: 0px;}"
                                                   + "input{-webkit-box-sizing: border-box;-moz-box-sizing: border-box;box-sizing: border-box;}.prev{background-repeat: no-repeat;background-position: -277px 0px;top: 0px;right: 110%;width: 40px;height: 48px;cursor: pointer;}"
                                                   + ".next{background-repeat: no-repeat;background-position: -197px 0px;top: 0px;left: 110%;width: 40px;height: 48px;cursor: pointer;}.prev:hover, .prev:active{background-position: -317px 0px;}.next:hover, .next:active{background-position: -237px 0px;}"
                                                   + "#Bar{-ms-filter:\"progid:DXImageTransform.Microsoft.gradient(startColorStr='#8AC6EE',EndColorStr='#449CD7')\";background-image:-ms-linear-gradient(top,#8AC6EE 0%,#449CD7 100%);background-image:-o-linear-gradient(top,#8AC6EE 0%,#449CD7 100%);background-image:-moz-linear-gradient(top,#8AC6EE 0%,#449CD7 100%);background-image:-webkit-linear-gradient(top,#8AC6EE 0%,#449CD7 100%);height:11px;width:0px;}";
      // This block starts with the .SC rule and later receives the @font-face rules. The second
      // block holds the fixed rules plus the pre and rotation classes.
      Style styleTextStyleClass = new Style {
        Type = "text/css",
        Value = dynamicStyleForTextStyleClass
      };
      Style styleTextStyleClassWithDc0AndDc1 = new Style {
        Type = "text/css",
        Value = styleForTextStyleClassWithDc0AndDc1
      };
      // Writes one .pre<i> rule per distinct format, matching the class names TextStyleClass
      // handed out. The color string is read as three hex pairs after one leading character and
      // written in reverse pair order, e.g. "#112233" becomes color:#332211.
      for (int i = 0; i < _textFieldFormatList.Count; i++) {
        styleTextStyleClassWithDc0AndDc1.Value += ".pre" + i + "{font-size:" + _textFieldFormatList[i].Size + "px;color:#" + _textFieldFormatList[i].Color.Substring(5, 2) + _textFieldFormatList[i].Color.Substring(3, 2) + _textFieldFormatList[i].Color.Substring(1, 2) + ";";

        if (_textFieldFormatList[i].Underline == true || _textFieldFormatList[i].StrikeThrough == true) {
          if (_textFieldFormatList[i].Underline == true && _textFieldFormatList[i].StrikeThrough == true) {
            styleTextStyleClassWithDc0AndDc1.Value += "text-decoration:line-through underline;";
          } else if (_textFieldFormatList[i].Underline == true) {
            styleTextStyleClassWithDc0AndDc1.Value += "text-decoration:underline;";
          } else if (_textFieldFormatList[i].StrikeThrough == true) {
            styleTextStyleClassWithDc0AndDc1.Value += "text-decoration:line-through;";
          }
        }

        // The shadow color string is read the same way, with its pairs reversed, after the x
        // offset, y offset and blur in pixels.
        if (_textFieldFormatList[i].Shadow != null) {
          string shadowColor = _textFieldFormatList[i].Shadow.Color.ToString(CultureInfo.InvariantCulture);
          styleTextStyleClassWithDc0AndDc1.Value += "text-shadow: " + _textFieldFormatList[i].Shadow.OffsetX + "px " + _textFieldFormatList[i].Shadow.OffsetY + "px " + _textFieldFormatList[i].Shadow.Blur + "px #" + shadowColor.Substring(5, 2) + shadowColor.Substring(3, 2) + shadowColor.Substring(1, 2) + ";";
        }

        // With embedding on, FontNameAndStyle picks the family and may record the face in
        // _listFontDetails. This loop therefore has to run before the @font-face loop below reads
        // that list.
        if (Settings.EmbedFont == true) {
          styleTextStyleClassWithDc0AndDc1.Value += FontNameAndStyle(_textFieldFormatList[i]);
        } else {
          if (_textFieldFormatList[i].Italic == true) {
            styleTextStyleClassWithDc0AndDc1.Value += "font-style:italic;";
          }
          if (_textFieldFormatList[i].Bold == true) {
            styleTextStyleClassWithDc0AndDc1.Value += "font-weight:bold;";
          }
          styleTextStyleClassWithDc0AndDc1.Value += "font-family: '" + _textFieldFormatList[i].Font + "';";
        }

        styleTextStyleClassWithDc0AndDc1.Value += "}";

      }
      // Rotation classes carry only prefixed transforms, e.g.
      // ".preR45{-o-transform:rotate(45deg);...}".
      for (int i = 0; i < _textFieldFormatListForRotation.Count; i++) {
        styleTextStyleClassWithDc0AndDc1.Value = styleTextStyleClassWithDc0AndDc1.Value + "." + _textFieldFormatListForRotation[i].ClassName +
                                                 "{-o-transform:rotate(" + _textFieldFormatListForRotation[i].Angle + "deg);" +
                                                 "-ms-transform:rotate(" + _textFieldFormatListForRotation[i].Angle + "deg);" +
                                                 "-moz-transform:rotate(" + _textFieldFormatListForRotation[i].Angle + "deg);" +
                                                 "-webkit-transform:rotate(" + _textFieldFormatListForRotation[i].Angle + "deg);}";
      }

      // Each record flag set to "t" yields one face, named by the font name without spaces plus r,
      // b, i or bi. Example: "My Font" bold gives 'MyFontb' with src Address/MyFontb.eot. The same
      // name goes into the list later assigned to gfc.
      string dynamicFontCode = "[";
      if (Settings.EmbedFont == true) {
        for (int i = 0; i < _listFontDetails.Count; i = i + 5) {
          for (int j = 1; j < 5; j++) {
            if (_listFontDetails[i + j] == "t") {
              switch (j) {
                case 1:
                  string fontString = _listFontDetails[i].Replace(" ", String.Empty) + "r";
                  dynamicFontCode = dynamicFontCode + "'" + fontString + "',";
                  styleTextStyleClass.Value = styleTextStyleClass.Value + "@font-face{font-family: '" + fontString + "';" + "src:url('" + Address + "/" + fontString + ".eot');}";
                  break;
                case 2:
                  fontString = _listFontDetails[i].Replace(" ", String.Empty) + "b";
                  dynamicFontCode = dynamicFontCode + "'" + fontString + "',";
                  styleTextStyleClass.Value = styleTextStyleClass.Value + "@font-face{font-family: '" + fontString + "';" + "src:url('" + Address + "/" + fontString + ".eot');}";
                  break;
                case 3:
                  fontString = _listFontDetails[i].Replace(" ", String.Empty) + "i";
                  dynamicFontCode = dynamicFontCode + "'" + fontString + "',";
                  styleTextStyleClass.Value = styleTextStyleClass.Value + "@font-face{font-family: '" + fontString + "';" + "src:url('" + Address + "/" + fontString + ".eot');}";
                  break;
                case 4:
                  fontString = _listFontDetails[i].Replace(" ", String.Empty) + "bi";
                  dynamicFontCode = dynamicFontCode + "'" + fontString + "',";
                  styleTextStyleClass.Value = styleTextStyleClass.Value + "@font-face{font-family: '" + fontString + "';" + "src:url('" + Address + "/" + fontString + ".eot');}";
                  break;
              }
            }
          }
        }
      }
      // With no faces the list stays "[]", which the script step below treats as no embedded
      // fonts.
      dynamicFontCode = dynamicFontCode.TrimEnd(',') + "]";

      openHtml.Head.Nodes.Add(styleTextStyleClass);
      openHtml.Head.Nodes.Add(styleTextStyleClassWithDc0AndDc1);
      if (LogHelper.Logger.IsDebugEnabled == true) {
        LogHelper.Logger.Info("added styleTextStyleClassWithDc0AndDc1");
      }

      //body
      Div divLoadingImage = new Div { Id = "loadingImg", Style = "height:100%;width:100%;display:block;" };
      // Centers the 130x30 loading image on the slide: for a 720x540 presentation, top is 540/2-15
      // = 255 and left is 720/2-65 = 295.
      Img imgLoadingImg = new Img { Id = "inImg", Style = "height:30px;width:130px;top:" + (Html5Converter.PresentationHeight / 2f - 15f) + "px;left:" + (Html5Converter.PresentationWidth / 2f - 65f) + "px;", Src = Address + "/pre.gif" };
      divLoadingImage.Nodes.Add(imgLoadingImg);
      divResizer.Nodes.Add(divLoadingImage);
      divResizer.Style = "left:0px;top:0px;height:" + Html5Converter.PresentationHeight + "px;width:" + Html5Converter.PresentationWidth + "px;overflow:hidden;-moz-transform-origin: 0 0;-o-transform-origin: 0 0; -webkit-transform-origin: 0 0; -ms-transform-origin: 0 0;";
      if (LogHelper.Logger.IsDebugEnabled == true) {
        LogHelper.Logger.Info("added loading image");
      }
      //this is a hack to make all font appear since they are shown as soon as they are referred
      Div fontShowWorkaroundDiv = new Div { Style = "height:0px;width:0px;", Id = "fswad" };
      if (Settings.EmbedFont == true) {
        // Adds a zero-size paragraph for each flagged face, using the same family names as the
        // @font-face rules above.
        for (int i = 0; i < _listFontDetails.Count; i += 5) {
          for (int j = 1; j < 5; j++) {
            if (_listFontDetails[i + j] == "t") {
              switch (j) {
                case 1:
                  P p1 = new P { Style = "font-size:0px;font-family:" + _listFontDetails[i].Replace(" ", String.Empty) + "r", Value = "0" };
                  fontShowWorkaroundDiv.Nodes.Add(p1);
                  break;
                case 2:
                  P p2 = new P { Style = "font-size:0px;font-family:" + _listFontDetails[i].Replace(" ", String.Empty) + "b", Value = "0" };
                  fontShowWorkaroundDiv.Nodes.Add(p2);
                  break;
                case 3:
                  P p3 = new P { Style = "font-size:0px;font-family:" + _listFontDetails[i].Replace(" ", String.Empty) + "i", Value = "0" };
                  fontShowWorkaroundDiv.Nodes.Add(p3);
                  break;
                case 4:
                  P p4 = new P { Style = "font-size:0px;font-family:" + _listFontDetails[i].Replace(" ", String.Empty) + "bi", Value = "0" };
                  fontShowWorkaroundDiv.Nodes.Add(p4);
                  break;
              }
            }
          }
        }
      }
      if (LogHelper.Logger.IsDebugEnabled == true) {
        LogHelper.Logger.Info("font show workaround done");
      }

      Script scriptDynamicAddCode = new Script();
      if (dynamicFontCode != "[]") {
        scriptDynamicAddCode.Value = "gfc=" + dynamicFontCode + ";";
      }
      // Both branches start the player only when the browser can create a canvas context.
      // Otherwise they empty the resizer and toolbar and show an upgrade message in the loading
      // panel. Outside SCORM the player starts from window load, document ready and resize
      // handlers; in SCORM mode it calls loadSCO instead. Each calls gfl() first unless gv.b
      // equals 1.
      if (Settings.ScormOutput == false) {
        scriptDynamicAddCode.Type = "text/javascript";
        scriptDynamicAddCode.Value = scriptDynamicAddCode.Value + "if((document.createElement('canvas').getContext)? true : false)" //canvas test
                                     + "{if(gv.b!=1)gfl();$(window).resize(resizer);$(window).bind('load',atload);$(document).ready(resizer);}else"
                                     + "{document.getElementById('resizer').innerHTML='';document.getElementById('toolbar').innerHTML='';document.getElementById('toolbar').style.width='0px';document.getElementById('idpre').innerHTML='Oops! Your browser does not support HTML5. You need to upgrade your browser to view this presentation.'}";
      } else //if scorm mode on
      {
        scriptDynamicAddCode.Type = "text/javascript";
        scriptDynamicAddCode.Value = scriptDynamicAddCode.Value + "if((document.createElement('canvas').getContext)? true : false)" //canvas test
                                     + "{if(gv.b!=1)gfl();loadSCO();}else"
                                     + "{document.getElementById('resizer').innerHTML='';document.getElementById('toolbar').innerHTML='';document.getElementById('toolbar').style.width='0px';document.getElementById('idpre').innerHTML='Oops! Your browser does not support HTML5. You need to upgrade your browser to view this presentation.'}";
      }

      // Null only when no slide was converted. The comma left after the last slide's entry is
      // trimmed before the text is wrapped in var anima={...}.
      if (_animationString != null) {
        scriptDynamicAddCode.Value = scriptDynamicAddCode.Value + "var anima={" + _animationString.TrimEnd(',') + "};";
      }
      openHtml.Body.Nodes.Add(scriptDynamicAddCode);
      if (LogHelper.Logger.IsDebugEnabled == true) {
        LogHelper.Logger.Info("added _animationString");
      }
      // The preload div is added only when it holds at least one paragraph.
      if (Settings.EmbedFont == true && fontShowWorkaroundDiv.Nodes.Count > 0) {
        openHtml.Body.Nodes.Add(fontShowWorkaroundDiv);
      }
      // Runs last, once _listFontDetails holds every face the styles referred to.
      FontHelper fontHelper = new FontHelper();
      fontHelper.FontHandler(ObjPresentation.Fonts, _listFontDetails);
      if (LogHelper.Logger.IsDebugEnabled == true) {
        LogHelper.Logger.Info("CompleteConversion end");
      }

    }

    /// <summary>
    /// Returns the number of the slide whose "sb&lt;n&gt;.jpeg" file holds this background, copying
    /// the file only the first time a path is seen. Slide 1 always copies without searching. Later
    /// slides reuse the entry whose SourcePath equals the path exactly. The list lives on
    /// Html5Converter, so it keeps entries across calls.
    /// </summary>
    private int CheckBackgroundRedundancy(int slideNumber, string backgroundPathReturned) {
      if (slideNumber == 1) {
        //copy background
        Html5Converter.BackPath firstBackground = new Html5Converter.BackPath { SourcePath = backgroundPathReturned, FileNumber = slideNumber };
        Html5Converter.BackgroundFilePath.Add(firstBackground);
        CopyImage(backgroundPathReturned, OutputHtmlFolder + "\\sb" + slideNumber + ".jpeg");
        return firstBackground.FileNumber;
      }
      // Example: slides 1 and 3 share a path, so slide 3 finds slide 1's entry and returns 1
      // without copying, while slide 2 with a new path is copied as sb2.jpeg.
      for (int i = 0; i < Html5Converter.BackgroundFilePath.Count; i++) {
        if (Html5Converter.BackgroundFilePath[i].SourcePath == backgroundPathReturned) {
          return Html5Converter.BackgroundFilePath[i].FileNumber;
        }
      }
      //copy bg
      Html5Converter.BackPath newBackground = new Html5Converter.BackPath { SourcePath = backgroundPathReturned, FileNumber = slideNumber };
      Html5Converter.BackgroundFilePath.Add(newBackground);
      CopyImage(backgroundPathReturned, OutputHtmlFolder + "\\sb" + slideNumber + ".jpeg");
      return newBackground.FileNumber;
    }

    /// <summary>
    /// Rewrites the finished page with "&lt;!DOCTYPE html&gt;" as its first line, using a copy in a
    /// fixed subfolder of the temp directory. StreamWriter does not create that subfolder, so it
    /// must already exist. Calling this twice adds the line twice.
    /// </summary>
    public void AddDoctypeToOutput() {
      if (LogHelper.Logger.IsDebugEnabled == true) {
        LogHelper.Logger.Info("start AddDoctypeToOutput");
      }
      StreamReader streamReader = new StreamReader(OutputHtmlFile);
      string readOutputHtml = streamReader.ReadToEnd();
      streamReader.Close();
      string tempfilePath = Path.Combine(Path.GetTempPath(), "HTML5Point\\" + FileName + ".html");
      StreamWriter streamWriter = new StreamWriter(tempfilePath);
      streamWriter.WriteLine("<!DOCTYPE html>"); //doctype
      streamWriter.Write(readOutputHtml);
      streamWriter.Close();
      // Overwrites the page with the prefixed copy, then removes the temp file.
      File.Copy(tempfilePath, OutputHtmlFile, true);
      File.Delete(tempfilePath);
      if (LogHelper.Logger.IsDebugEnabled == true) {
        LogHelper.Logger.Info("end AddDoctypeToOutput");
      }
    }

    /// <summary>
    /// Copies with overwrite. PNG destinations are then passed through the external compressor;
    /// other extensions are copied unchanged. The extension check uses the destination path and
    /// ignores case.
    /// </summary>
    private void CopyImage(string sourcePath, string destinationPath) {
      string fileExtension = Path.GetExtension(destinationPath);
      if (fileExtension != null && fileExtension.ToLower() == ".png") {
        File.Copy(sourcePath, destinationPath, true);
        OptimizePngFile(destinationPath);
      } else {
        File.Copy(sourcePath, destinationPath, true);
      }
    }

    /// <summary>
    /// Runs the compressor from the support folder with no window on the file in place, and blocks
    /// until it exits. Any exception from starting or waiting is logged and ignored, which leaves
    /// the copied PNG as it was.
    /// </summary>
    private void OptimizePngFile(string fileName) {
      ProcessStartInfo startInfo = new ProcessStartInfo {
        CreateNoWindow = true,
        UseShellExecute = false,
        FileName = Path.Combine(Html5ConverterConstants.SupportFilePath, "compr.exe"),
        Arguments = "-fast −silent \"" + fileName + "\""
      };

      try {
        using (Process exeProcess = Process.Start(startInfo)) {
          exeProcess.WaitForExit();
        }
      } catch {
        if (LogHelper.Logger.IsDebugEnabled == true) {
          LogHelper.Logger.Error("OptimizePngFile exeProcess");
        }
      }
    }

    private static Image ResizeImage(string path, int percent) {
      percent--;//required to display image using canvas properly.
      Image sourceImage = Image.FromFile(path);
      int newHeight = sourceImage.Height * percent / 100;
      int newWidth = sourceImage.Width * percent / 100;
      if (newHeight < 2) {
        newHeight = 2;
      }
      if (newWidth < 2) {
        newWidth = 2;
      }
      using (sourceImage) {
        Bitmap newImage = new Bitmap(newWidth, newHeight);

        using (Graphics tempGraph = Graphics.FromImage(newImage)) {
          tempGraph.Clear(Color.Transparent);
          tempGraph.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.None;
          tempGraph.InterpolationMode =
            System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
          tempGraph.PixelOffsetMode =
            System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
          tempGraph.DrawImage(sourceImage, new Rectangle(0, 0, newWidth, newHeight));
        }
        return newImage;
      }
    }

    #region ShapeFormatProcessing

    /// <summary>
    /// Adds the picture of an image shape. The wrapper "&lt;id&gt;c" (e.g. "s3s7c") gets class DC0
    /// when the shape's first animation is an entrance, so it starts at opacity 0, and DC1
    /// otherwise.
    /// </summary>
    private void ProcessShapeTypeImage(Html openHtml, Shape shape) {
      Div divPlayer = (Div)openHtml.Body.GetNodeById("player");
      Div divResizer = (Div)divPlayer.GetNodeById("resizer");
      // Slide blocks are the resizer's children in slide order, so slide n is at index n - 1. The
      // shape div is the slide's last child because ConvertSlide appends it just before this call.
      Div divSlide = (Div)divResizer.Nodes[_slideNo - 1];
      Div divShape = (Div)divSlide.Nodes[divSlide.Nodes.Count - 1];

      Div divImageAnimation = new Div();
      divImageAnimation.Id = divShape.Id + "c";
      Img imgShape = new Img();
      divImageAnimation.Nodes.Add(imgShape);
      //copy image of the shape and set it as the background of the shape
      if (System.IO.File.Exists(shape.Image.FileName)) {
        string fileExtension = Path.GetExtension(shape.Image.FileName);
        // Only a .gif image gets a src on the img. Every existing image file is still copied into
        // the folder under the shape id plus its extension, e.g. s3s7.png, which also sends PNGs
        // through the compressor.
        if (fileExtension != null && fileExtension.ToLower() == ".gif") {
          imgShape.Src = Address + "/" + divShape.Id + fileExtension;
        }
        CopyImage(shape.Image.FileName, OutputHtmlFolder + "\\" + divShape.Id + fileExtension);
      } else if (LogHelper.Logger.IsDebugEnabled == true) {
        LogHelper.Logger.Error("shape.Image.FileName: " + shape.Image.FileName);
      }

      if (shape.FirstAnimType == AnimType.Entrance) {
        divImageAnimation.Class = "DC0";
        divShape.Nodes.Add(divImageAnimation);
      } else if (shape.FirstAnimType == AnimType.NoAnimation) {
        // Without animation the wrapper is dropped: the shape div takes over its child list, so
        // the img sits directly in the shape div and no "c" element is written.
        divShape.Nodes = divImageAnimation.Nodes;
      } else {
        divImageAnimation.Class = "DC1";
        divShape.Nodes.Add(divImageAnimation);
      }


    } //end of ProcessShapeTypeImage

    /// <summary>
    /// Builds a clickable video shape: a "c" wrapper holding an img and a video element sized to
    /// the shape image, a click handler calling video(this,-1), and a conversion of the source file
    /// under the name "vs&lt;slide&gt;s&lt;shapeId&gt;". A missing file is skipped and conversion
    /// errors are logged and swallowed, so the slide still gets its elements.
    /// </summary>
    private void ProcessShapeTypeVideo(Html openHtml, Shape shape) {
      Div divPlayer = (Div)openHtml.Body.GetNodeById("player");
      Div divResizer = (Div)divPlayer.GetNodeById("resizer");
      Div divSlide = (Div)divResizer.Nodes[_slideNo - 1];
      Div divShape = (Div)divSlide.Nodes[divSlide.Nodes.Count - 1];
      Video videoElement = new Video();
      videoElement.Width = shape.Image.Width.ToString(CultureInfo.InvariantCulture);
      videoElement.Height = shape.Image.Height.ToString(CultureInfo.InvariantCulture);
      videoElement.Value = "\u00A0";

      divShape.Onmouseover = "RListener()";
      divShape.Onmouseout = "AListener()";
      divShape.Onclick = "video(this,-1)";
      divShape.Style = divShape.Style + "cursor: pointer;";

      Div divImageAnimation = new Div();
      divImageAnimation.Id = divShape.Id + "c";
      // The wrapper class follows the first animation type: DC0 for an entrance, DC1 otherwise.
      divImageAnimation.Class = shape.FirstAnimType == AnimType.Entrance ? "DC0" : "DC1";
      Img imgVideo = new Img();
      divImageAnimation.Nodes.Add(imgVideo);
      divImageAnimation.Nodes.Add(videoElement);
      divShape.Nodes.Add(divImageAnimation);

      if (System.IO.File.Exists(shape.Image.FileName)) {
        CopyImage(shape.Image.FileName, OutputHtmlFolder + "\\" + divShape.Id + System.IO.Path.GetExtension(shape.Image.FileName));
      } else if (LogHelper.Logger.IsDebugEnabled == true) {
        LogHelper.Logger.Error("error in shape.Image.FilePath");
      }

      try {
        if (shape.Video.FilePath != string.Empty) {
          if (System.IO.File.Exists(shape.Video.FilePath)) {
            if (null != OnMediaConversionStart) {
              OnMediaConversionStart(shape.Video.FilePath);
            }
            // The output name, e.g. "vs3s7", is built from the slide number and shape id, so it
            // differs for each video shape of an output.
            MediaConverter convertVideo = new MediaConverter(shape.Image.Height,
                                                             shape.Image.Width, shape.Video.FilePath,
                                                             "vs" + _slideNo + "s" + shape.Id);
            convertVideo.VideoConversion();
            if (null != OnMediaConversionEnd) {
              OnMediaConversionEnd();
            }
          }
        } else if (LogHelper.Logger.IsDebugEnabled == true) {
          LogHelper.Logger.Error("error in shape.Video.FilePath");
        }
      } catch {
        if (LogHelper.Logger.IsDebugEnabled == true) {
          LogHelper.Logger.Error("possible error in shape.Video.FilePath");
        }
      }
    }

    /// <summary>
    /// Adds an audio shape as an img and an audio element placed straight in the shape div, with no
    /// "c" wrapper. The sound is converted under "as&lt;slide&gt;s&lt;shapeId&gt;", the same name
    /// FindEffectName targets in audio play, pause and stop effects. The click and hover handlers
    /// are added only when the path is non-empty, the file exists and the conversion does not
    /// throw.
    /// </summary>
    private void ProcessShapeTypeAudio(Html openHtml, Shape shape) {
      Div divPlayer = (Div)openHtml.Body.GetNodeById("player");
      Div divResizer = (Div)divPlayer.GetNodeById("resizer");
      Div divSlide = (Div)divResizer.Nodes[_slideNo - 1];
      Div divShape = (Div)divSlide.Nodes[divSlide.Nodes.Count - 1];

      Img imgAudio = new Img();
      //copy image of audio and set it as the background of the shape
      if (System.IO.File.Exists(shape.Image.FileName)) {
        string fileExtension = Path.GetExtension(shape.Image.FileName);
        if (fileExtension != null && fileExtension.ToLower() == ".gif") {
          imgAudio.Src = Address + "/" + divShape.Id + fileExtension;
        }
        CopyImage(shape.Image.FileName, OutputHtmlFolder + "\\" + divShape.Id + fileExtension);
      } else if (LogHelper.Logger.IsDebugEnabled == true) {
        LogHelper.Logger.Error("shape.Image.FileName: " + shape.Image.FileName);
      }

      Audio audioElement = new Audio();
      audioElement.Value = "\u00A0";
      try {
        if (shape.Audio.FilePath != string.Empty) {
          if (System.IO.File.Exists(shape.Audio.FilePath)) {
            if (null != OnMediaConversionStart) {
              OnMediaConversionStart(shape.Audio.FilePath);
            }
            MediaConverter convertAudio = new MediaConverter(shape.Audio.FilePath, "as" + _slideNo + "s" + shape.Id);
            convertAudio.AudioConversion();
            if (null != OnMediaConversionEnd) {
              OnMediaConversionEnd();
            }
            imgAudio.Style = "cursor:pointer;";
            divShape.Style = divShape.Style + "cursor:pointer;";
            divShape.Onclick = "audio(this)";
            divShape.Onmouseover = "RListener()";
            divShape.Onmouseout = "AListener()";
          }
        } else if (LogHelper.Logger.IsDebugEnabled == true) {
          LogHelper.Logger.Error("error in shape.Audio.FilePath");
        }

      } catch {
        if (LogHelper.Logger.IsDebugEnabled == true) {
          LogHelper.Logger.Error("possible error in shape.Audio.FilePath: ");
        }
      }
      divShape.Nodes.Add(imgAudio);
      divShape.Nodes.Add(audioElement);

    }

    /// <summary>
    /// Builds a shape whose text is animated with it. For ByTextField every text field goes as a
    /// pre into the "c" wrapper next to the image. For ByWords and ByParagraphs the text goes into
    /// separate divs appended to the slide after the shape div: first one empty placeholder per
    /// paragraph ("&lt;id&gt;p1", "&lt;id&gt;p2", ...), then one block per word or per text field.
    /// </summary>
    private void ProcessShapeTypeImageWithText(Html openHtml, Shape shape) {
      Div divPlayer = (Div)openHtml.Body.GetNodeById("player");
      Div divResizer = (Div)divPlayer.GetNodeById("resizer");
      Div divSlide = (Div)divResizer.Nodes[_slideNo - 1];
      Div divShape = (Div)divSlide.Nodes[divSlide.Nodes.Count - 1];

      Div divImageAnimation = new Div();
      divImageAnimation.Id = divShape.Id + "c";
      Img imgAnimationImage = new Img();
      divImageAnimation.Nodes.Add(imgAnimationImage);

      if (System.IO.File.Exists(shape.Image.FileName)) {
        string fileExtension = Path.GetExtension(shape.Image.FileName);
        if (fileExtension != null && fileExtension.ToLower() == ".gif") {
          imgAnimationImage.Src = Address + "/" + divShape.Id + fileExtension;
        }
        CopyImage(shape.Image.FileName, OutputHtmlFolder + "\\" + divShape.Id + fileExtension);
      } else if (LogHelper.Logger.IsDebugEnabled == true) {
        LogHelper.Logger.Error("shape.Image.FileName: " + shape.Image.FileName);
      }

      switch (shape.TextAnimation) {
        // Pre positions are relative to the shape image, e.g. a field at left 150 in an image at
        // left 100 gets left:50px.
        case TextAnimation.ByTextField: {
            for (int i = 0; i < shape.TextFrame.TextRange.Paragraphs.Count; i++) {
              Paragraph paragraph = shape.TextFrame.TextRange.Paragraphs[i];
              for (int j = 0; j < paragraph.Words.Count; j++) {
                Word word = paragraph.Words[j];

                for (int k = 0; k < word.TextFields.Count; k++) {
                  TextField textField = word.TextFields[k];

                  //div for each pre tag must be added inside odd numbered div's to animate properly using jquery            
                  Pre preEleOfPara = new Pre { Style = "left:" + (textField.Left - shape.Image.Left) + "px;top:" + (textField.Top - shape.Image.Top) + "px;", Class = TextStyleClass(textField.Format, textField.RotationAngle) };
                  // Linked text gets a pointer cursor and an underline, except when its format
                  // already underlines it through its pre class.
                  if (!String.IsNullOrEmpty(textField.HyperLink)) {
                    if (textField.Format.Underline == true) {
                      preEleOfPara.Style = preEleOfPara.Style + "cursor:pointer;";
                    } else {
                      preEleOfPara.Style = preEleOfPara.Style + "cursor:pointer;text-decoration:underline;";
                    }
                    preEleOfPara.Onclick = HyperlinkClickHandler(textField.HyperLink);
                    preEleOfPara.Onmouseover = "RListener()";
                    preEleOfPara.Onmouseout = "AListener()";
                  }
                  preEleOfPara.Value = processText(textField.Text, textField.Format.Font);
                  divImageAnimation.Nodes.Add(preEleOfPara);
                }
              }
            }
          }
          break;
        // The placeholders carry the paragraph ids that GetParagraphId lists for ByWords and
        // ByParagraphs effects.
        case TextAnimation.ByWords: {
            for (int i = 0; i < shape.TextFrame.TextRange.Paragraphs.Count; i++) {
              Paragraph paragraph = shape.TextFrame.TextRange.Paragraphs[i];
              // A paragraph not placed first starts at opacity 0 in its placeholder and with class
              // DC0 on its word blocks. A paragraph placed first is visible and gets DC1.
              string visibility = paragraph.PlaceFirst == DopTriState.True ? "" : "opacity:0;";
              Div divParagraphType = new Div { Id = divShape.Id + "p" + (i + 1), Style = "top:" + paragraph.Top + "px;left:" + paragraph.Left + "px;" + visibility, Value = "\u00A0" };
              divSlide.Nodes.Add(divParagraphType);
            }
            for (int i = 0; i < shape.TextFrame.TextRange.Paragraphs.Count; i++) {
              int paragraphPreCount = 1;
              Paragraph paragraph = shape.TextFrame.TextRange.Paragraphs[i];
              string paragraphClass = paragraph.PlaceFirst == DopTriState.True ? "DC1" : "DC0";
              for (int j = 0; j < paragraph.Words.Count; j++) {
                Word word = paragraph.Words[j];

                // Word blocks are numbered from 1 within each paragraph, e.g. "s3s7p2b1",
                // "s3s7p2b2", and placed at the word's own position. Their pres are offset from
                // the word.
                Div divWordTypes = new Div { Id = divShape.Id + "p" + (i + 1) + "b" + paragraphPreCount++, Style = "top:" + word.Top + "px;left:" + word.Left + "px;" };
                Div divWordType = new Div { Id = divWordTypes.Id + "c", Class = paragraphClass };

                for (int k = 0; k < word.TextFields.Count; k++) {
                  TextField textField = word.TextFields[k];

                  //div for each pre tag must be added inside odd numbered div's to animate properly using jquery            
                  Pre preEleOfPara = new Pre { Style = "left:" + (textField.Left - word.Left) + "px;top:" + (textField.Top - word.Top) + "px;", Class = TextStyleClass(textField.Format, textField.RotationAngle) };
                  if (!String.IsNullOrEmpty(textField.HyperLink)) {
                    if (textField.Format.Underline == true) {
                      preEleOfPara.Style = preEleOfPara.Style + "cursor:pointer;";
                    } else {
                      preEleOfPara.Style = preEleOfPara.Style + "cursor:pointer;text-decoration:underline;";
                    }
                    preEleOfPara.Onclick = HyperlinkClickHandler(textField.HyperLink);
                    preEleOfPara.Onmouseover = "RListener()";
                    preEleOfPara.Onmouseout = "AListener()";
                  }
                  preEleOfPara.Value = processText(textField.Text, textField.Format.Font);
                  divWordType.Nodes.Add(preEleOfPara);
                }
                // A word without text fields still gets a non-breaking space, so its inner div is
                // not left without content.
                if (divWordType.Nodes.Count == 0) {
                  divWordType.Value = "\u00A0";
                }
                divWordTypes.Nodes.Add(divWordType);
                divSlide.Nodes.Add(divWordTypes);
              }
            }
          }
          break;
        // Unlike ByWords, each text field gets its own numbered block at the field's position with
        // its pre at 0,0, so the b-number counts fields, not words, within the paragraph.
        case TextAnimation.ByParagraphs: {
            for (int i = 0; i < shape.TextFrame.TextRange.Paragraphs.Count; i++) {
              Paragraph paragraph = shape.TextFrame.TextRange.Paragraphs[i];
              string visibility = paragraph.PlaceFirst == DopTriState.True ? "" : "opacity:0;";
              Div divParagraphType = new Div { Id = divShape.Id + "p" + (i + 1), Style = "top:" + paragraph.Top + "px;left:" + paragraph.Left + "px;" + visibility, Value = "\u00A0" };
              divSlide.Nodes.Add(divParagraphType);
            }
            for (int i = 0; i < shape.TextFrame.TextRange.Paragraphs.Count; i++) {
              int paragraphPreCount = 1;
              Paragraph paragraph = shape.TextFrame.TextRange.Paragraphs[i];
              string paragraphClass = paragraph.PlaceFirst == DopTriState.True ? "DC1" : "DC0";
              for (int j = 0; j < paragraph.Words.Count; j++) {
                Word word = paragraph.Words[j];
                for (int k = 0; k < word.TextFields.Count; k++) {
                  TextField textField = word.TextFields[k];

                  Div divWordTypes = new Div { Id = divShape.Id + "p" + (i + 1) + "b" + paragraphPreCount++, Style = "top:" + textField.Top + "px;left:" + textField.Left + "px;" };
                  Div divWordType = new Div { Id = divWordTypes.Id + "c", Class = paragraphClass };
                  Pre preEleOfPara = new Pre { Style = "left:0px;top:0px;", Class = TextStyleClass(textField.Format, textField.RotationAngle) };
                  if (!String.IsNullOrEmpty(textField.HyperLink)) {
                    if (textField.Format.Underline == true) {
                      preEleOfPara.Style = preEleOfPara.Style + "cursor:pointer;";
                    } else {
                      preEleOfPara.Style = preEleOfPara.Style + "cursor:pointer;text-decoration:underline;";
                    }
                    preEleOfPara.Onclick = HyperlinkClickHandler(textField.HyperLink);
                    preEleOfPara.Onmouseover = "RListener()";
                    preEleOfPara.Onmouseout = "AListener()";
                  }
                  preEleOfPara.Value = processText(textField.Text, textField.Format.Font);
                  divWordType.Nodes.Add(preEleOfPara);
                  divWordTypes.Nodes.Add(divWordType);
                  divSlide.Nodes.Add(divWordTypes);
                }
              }
            }
          }
          break;
      }

      // Unlike ProcessShapeTypeImage, the wrapper class follows PlaceFirst rather than the first
      // animation type: DC1 when the shape is placed first, DC0 otherwise.
      if (shape.FirstAnimType == AnimType.NoAnimation) {
        divShape.Nodes = divImageAnimation.Nodes;
      } else {
        divImageAnimation.Class = shape.PlaceFirst == DopTriState.True ? "DC1" : "DC0";
        divShape.Nodes.Add(divImageAnimation);
      }

    }

    /// <summary>
    /// Works like ProcessShapeTypeImageWithText, but ByTextField text goes into its own block
    /// "&lt;id&gt;p1" instead of the image wrapper. That block is the element that ShapeAndText
    /// effects name in the schedule. The image wrapper is always kept here, with its class taken
    /// from PlaceFirst.
    /// </summary>
    private void ProcessShapeTypeImageWithTextEffectOnShapeOrText(Html openHtml, Shape shape) {
      Div divPlayer = (Div)openHtml.Body.GetNodeById("player");
      Div divResizer = (Div)divPlayer.GetNodeById("resizer");
      Div divSlide = (Div)divResizer.Nodes[_slideNo - 1];
      Div divShape = (Div)divSlide.Nodes[divSlide.Nodes.Count - 1];

      Div divImageAnimation = new Div();
      divImageAnimation.Id = divShape.Id + "c";
      Img imgAnimationImage = new Img();
      divImageAnimation.Nodes.Add(imgAnimationImage);

      if (System.IO.File.Exists(shape.Image.FileName)) {
        string fileExtension = Path.GetExtension(shape.Image.FileName);
        if (fileExtension != null && fileExtension.ToLower() == ".gif") {
          imgAnimationImage.Src = Address + "/" + divShape.Id + fileExtension;
        }
        CopyImage(shape.Image.FileName, OutputHtmlFolder + "\\" + divShape.Id + fileExtension);
      } else if (LogHelper.Logger.IsDebugEnabled == true) {
        LogHelper.Logger.Error("shape.Image.FileName: " + shape.Image.FileName);
      }

      // The block takes its box from the shape itself, while the pre offsets below are measured
      // from the shape image.
      Div divTextContentDiv = new Div { Style = "top:" + shape.Top + "px;left:" + shape.Left + "px;height:" + shape.Height + "px;width:" + shape.Width + "px;", Id = divShape.Id + "p1" };
      Div divTextDivContentDiv = new Div { Id = divTextContentDiv.Id + "c" };

      // The block's visibility follows the first paragraph: DC1 when that paragraph is placed
      // first or when there are no paragraphs, otherwise DC0.
      if (shape.TextFrame.TextRange.Paragraphs.Count > 0) {
        divTextDivContentDiv.Class = shape.TextFrame.TextRange.Paragraphs[0].PlaceFirst ==
                                     DopTriState.True
                                         ? "DC1" : "DC0";
      } else {
        divTextDivContentDiv.Class = "DC1";
      }
      switch (shape.TextAnimation) {

        #region ByTextField

        case TextAnimation.ByTextField: {
            for (int i = 0; i < shape.TextFrame.TextRange.Paragraphs.Count; i++) {
              Paragraph paragraph = shape.TextFrame.TextRange.Paragraphs[i];
              for (int j = 0; j < paragraph.Words.Count; j++) {
                Word word = paragraph.Words[j];

                for (int k = 0; k < word.TextFields.Count; k++) {
                  TextField textField = word.TextFields[k];

                  //div for each pre tag must be added inside odd numbered div's to animate properly using jquery            
                  Pre preEleOfPara = new Pre { Style = "left:" + (textField.Left - shape.Image.Left) + "px;top:" + (textField.Top - shape.Image.Top) + "px;", Class = TextStyleClass(textField.Format, textField.RotationAngle) };
                  if (!String.IsNullOrEmpty(textField.HyperLink)) {
                    if (textField.Format.Underline == true) {
                      preEleOfPara.Style = preEleOfPara.Style + "cursor:pointer;";
                    } else {
                      preEleOfPara.Style = preEleOfPara.Style + "cursor:pointer;text-decoration:underline;";
                    }
                    preEleOfPara.Onclick = HyperlinkClickHandler(textField.HyperLink);
                    preEleOfPara.Onmouseover = "RListener()";
                    preEleOfPara.Onmouseout = "AListener()";
                  }
                  preEleOfPara.Value = processText(textField.Text, textField.Format.Font);
                  divTextDivContentDiv.Nodes.Add(preEleOfPara);
                }
              }
            }
          }
          break;
        #endregion
        #region ByWord
        case TextAnimation.ByWords: {
            for (int i = 0; i < shape.TextFrame.TextRange.Paragraphs.Count; i++) {
              Paragraph paragraph = shape.TextFrame.TextRange.Paragraphs[i];
              string visibility = paragraph.PlaceFirst == DopTriState.True ? "" : "opacity:0;";
              Div divParagraphType = new Div { Style = "top:" + paragraph.Top + "px;left:" + paragraph.Left + "px;" + visibility, Id = divShape.Id + "p" + (i + 1), Value = "\u00A0" };
              divSlide.Nodes.Add(divParagraphType);
            }
            for (int i = 0; i < shape.TextFrame.TextRange.Paragraphs.Count; i++) {
              int paragraphPreCount = 1;
              Paragraph paragraph = shape.TextFrame.TextRange.Paragraphs[i];
              string paragraphClass = paragraph.PlaceFirst == DopTriState.True ? "DC1" : "DC0";
              for (int j = 0; j < paragraph.Words.Count; j++) {
                Word word = paragraph.Words[j];

                Div divWordTypes = new Div { Id = divShape.Id + "p" + (i + 1) + "b" + paragraphPreCount++, Style = "top:" + word.Top + "px;left:" + word.Left + "px;" };
                Div divWordType = new Div { Id = divWordTypes.Id + "c", Class = paragraphClass };

                for (int k = 0; k < word.TextFields.Count; k++) {
                  TextField textField = word.TextFields[k];
                  //div for each pre tag must be added inside odd numbered div's to animate properly using jquery            
                  Pre preEleOfPara = new Pre { Style = "left:" + (textField.Left - word.Left) + "px;top:" + (textField.Top - word.Top) + "px;", Class = TextStyleClass(textField.Format, textField.RotationAngle) };
                  if (!String.IsNullOrEmpty(textField.HyperLink)) {
                    if (textField.Format.Underline == true) {
                      preEleOfPara.Style = preEleOfPara.Style + "cursor:pointer;";
                    } else {
                      preEleOfPara.Style = preEleOfPara.Style + "cursor:pointer;text-decoration:underline;";
                    }
                    preEleOfPara.Onclick = HyperlinkClickHandler(textField.HyperLink);
                    preEleOfPara.Onmouseover = "RListener()";
                    preEleOfPara.Onmouseout = "AListener()";
                  }
                  preEleOfPara.Value = processText(textField.Text, textField.Format.Font);
                  divWordType.Nodes.Add(preEleOfPara);
                }
                if (divWordType.Nodes.Count == 0) {
                  divWordType.Value = "\u00A0";
                }
                divWordTypes.Nodes.Add(divWordType);
                divSlide.Nodes.Add(divWordTypes);
              }
            }
          }
          break;
        #endregion

        #region ByParagraphs

        case TextAnimation.ByParagraphs: {
            for (int i = 0; i < shape.TextFrame.TextRange.Paragraphs.Count; i++) {
              Paragraph paragraph = shape.TextFrame.TextRange.Paragraphs[i];
              string visibility = paragraph.PlaceFirst == DopTriState.True ? "" : "opacity:0;";
              Div divParagraphType = new Div { Style = "top:" + paragraph.Top + "px;left:" + paragraph.Left + "px;" + visibility, Id = divShape.Id + "p" + (i + 1), Value = "\u00A0" };
              divSlide.Nodes.Add(divParagraphType);
            }
            for (int i = 0; i < shape.TextFrame.TextRange.Paragraphs.Count; i++) {
              int paragraphPreCount = 1;
              Paragraph paragraph = shape.TextFrame.TextRange.Paragraphs[i];
              string paragraphClass = paragraph.PlaceFirst == DopTriState.True ? "DC1" : "DC0";
              for (int j = 0; j < paragraph.Words.Count; j++) {
                Word word = paragraph.Words[j];
                for (int k = 0; k < word.TextFields.Count; k++) {
                  TextField textField = word.TextFields[k];

                  Div divWordTypes = new Div { Id = divShape.Id + "p" + (i + 1) + "b" + paragraphPreCount++, Style = "top:" + textField.Top + "px;left:" + textField.Left + "px;" };
                  Div divWordType = new Div { Id = divWordTypes.Id + "c", Class = paragraphClass };
                  Pre preEleOfPara = new Pre { Style = "left:0px;top:0px;", Class = TextStyleClass(textField.Format, textField.RotationAngle) };
                  if (!String.IsNullOrEmpty(textField.HyperLink)) {
                    if (textField.Format.Underline == true) {
                      preEleOfPara.Style = preEleOfPara.Style + "cursor:pointer;";
                    } else {
                      preEleOfPara.Style = preEleOfPara.Style + "cursor:pointer;text-decoration:underline;";
                    }
                    preEleOfPara.Onclick = HyperlinkClickHandler(textField.HyperLink);
                    preEleOfPara.Onmouseover = "RListener()";
                    preEleOfPara.Onmouseout = "AListener()";
                  }
                  preEleOfPara.Value = processText(textField.Text, textField.Format.Font);
                  divWordType.Nodes.Add(preEleOfPara);
                  divWordTypes.Nodes.Add(divWordType);
                  divSlide.Nodes.Add(divWordTypes);
                }
              }
            }
          }
          break;
        #endregion
      }

      // The image wrapper is added whatever the first animation type, with DC1 or DC0 taken from
      // PlaceFirst.
      divImageAnimation.Class = shape.PlaceFirst == DopTriState.True ? "DC1" : "DC0";
      divShape.Nodes.Add(divImageAnimation);
      // Only ByTextField fills the block. For the other modes it stays empty and is not added, and
      // their per-paragraph divs carry the text.
      if (divTextDivContentDiv.Nodes.Count != 0) {
        divTextContentDiv.Nodes.Add(divTextDivContentDiv);
        divSlide.Nodes.Add(divTextContentDiv);
      }
    }

    /// <summary>
    /// Serves effects on single paragraphs. It adds the image first, bare without animation or else
    /// in a wrapper classed by PlaceFirst, and then the text. ByTextField gives each paragraph its
    /// own block "&lt;id&gt;p&lt;n&gt;" at the paragraph's position, with pres offset from it, in
    /// the same "s&lt;slide&gt;s&lt;shapeId&gt;p&lt;n&gt;" form that ParagraphText effects name in
    /// e3. ByWords and ByParagraphs build the same blocks as the other text processors.
    /// </summary>
    private void ProcessShapeTypeImageWithTextEffectOnParagraphText(Html openHtml, Shape shape) {
      Div divPlayer = (Div)openHtml.Body.GetNodeById("player");
      Div divResizer = (Div)divPlayer.GetNodeById("resizer");
      Div divSlide = (Div)divResizer.Nodes[_slideNo - 1];
      Div divShape = (Div)divSlide.Nodes[divSlide.Nodes.Count - 1];

      Div divImageAnimation = new Div();
      divImageAnimation.Id = divShape.Id + "c";
      Img imgAnimationImage = new Img();
      divImageAnimation.Nodes.Add(imgAnimationImage);

      if (System.IO.File.Exists(shape.Image.FileName)) {
        string fileExtension = Path.GetExtension(shape.Image.FileName);
        if (fileExtension != null && fileExtension.ToLower() == ".gif") {
          imgAnimationImage.Src = Address + "/" + divShape.Id + fileExtension;
        }
        CopyImage(shape.Image.FileName, OutputHtmlFolder + "\\" + divShape.Id + fileExtension);
      } else if (LogHelper.Logger.IsDebugEnabled == true) {
        LogHelper.Logger.Error("shape.Image.FileName: " + shape.Image.FileName);
      }
      if (shape.FirstAnimType == AnimType.NoAnimation) {
        divShape.Nodes = divImageAnimation.Nodes;
      } else {
        divImageAnimation.Class = shape.PlaceFirst == DopTriState.True ? "DC1" : "DC0";
        divShape.Nodes.Add(divImageAnimation);
      }
      switch (shape.TextAnimation) {
        case TextAnimation.ByTextField: {
            for (int i = 0; i < shape.TextFrame.TextRange.Paragraphs.Count; i++) {
              Paragraph paragraph = shape.TextFrame.TextRange.Paragraphs[i];
              // Each paragraph block takes DC1 or DC0 from its own PlaceFirst, so paragraphs can
              // start visible or hidden independently. Appending the char 'c' gives the usual
              // "<id>c" inner id.
              string paragraphClass = paragraph.PlaceFirst == DopTriState.True ? "DC1" : "DC0";
              Div divTextContentDiv = new Div { Style = "top:" + paragraph.Top + "px;left:" + paragraph.Left + "px;", Id = divShape.Id + "p" + (i + 1) };
              Div divTextDivContentDiv = new Div { Class = paragraphClass, Id = divTextContentDiv.Id + 'c' };
              for (int j = 0; j < paragraph.Words.Count; j++) {
                Word word = paragraph.Words[j];

                for (int k = 0; k < word.TextFields.Count; k++) {
                  TextField textField = word.TextFields[k];

                  //div for each pre tag must be added inside odd numbered div's to animate properly using jquery            
                  Pre preEleOfPara = new Pre { Style = "left:" + (textField.Left - paragraph.Left) + "px;top:" + (textField.Top - paragraph.Top) + "px;", Class = TextStyleClass(textField.Format, textField.RotationAngle) };
                  if (!String.IsNullOrEmpty(textField.HyperLink)) {
                    if (textField.Format.Underline == true) {
                      preEleOfPara.Style = preEleOfPara.Style + "cursor:pointer;";
                    } else {
                      preEleOfPara.Style = preEleOfPara.Style + "cursor:pointer;text-decoration:underline;";
                    }
                    preEleOfPara.Onclick = HyperlinkClickHandler(textField.HyperLink);
                    preEleOfPara.Onmouseover = "RListener()";
                    preEleOfPara.Onmouseout = "AListener()";
                  }
                  preEleOfPara.Value = processText(textField.Text, textField.Format.Font);
                  divTextDivContentDiv.Nodes.Add(preEleOfPara);
                }
              }
              if (divTextDivContentDiv.Nodes.Count == 0) {
                divTextDivContentDiv.Value = "\u00A0";
              }
              divTextContentDiv.Nodes.Add(divTextDivContentDiv);
              divSlide.Nodes.Add(divTextContentDiv);
            }
          }
          break;
        case TextAnimation.ByWords: {
            for (int i = 0; i < shape.TextFrame.TextRange.Paragraphs.Count; i++) {
              Paragraph paragraph = shape.TextFrame.TextRange.Paragraphs[i];
              string visibility = paragraph.PlaceFirst == DopTriState.True ? "" : "opacity:0;";
              Div divParagraphType = new Div { Style = "top:" + paragraph.Top + "px;left:" + paragraph.Left + "px;" + visibility, Id = divShape.Id + "p" + (i + 1), Value = "\u00A0" };
              divSlide.Nodes.Add(divParagraphType);
            }
            for (int i = 0; i < shape.TextFrame.TextRange.Paragraphs.Count; i++) {
              int paragraphPreCount = 1;
              Paragraph paragraph = shape.TextFrame.TextRange.Paragraphs[i];
              string paragraphClass = paragraph.PlaceFirst == DopTriState.True ? "DC1" : "DC0";
              for (int j = 0; j < paragraph.Words.Count; j++) {
                Word word = paragraph.Words[j];

                Div divWordTypes = new Div { Id = divShape.Id + "p" + (i + 1) + "b" + paragraphPreCount++, Style = "top:" + word.Top + "px;left:" + word.Left + "px;" };
                Div divWordType = new Div { Id = divWordTypes.Id + "c", Class = paragraphClass };

                for (int k = 0; k < word.TextFields.Count; k++) {
                  TextField textField = word.TextFields[k];
                  //div for each pre tag must be added inside odd numbered div's to animate properly using jquery            
                  Pre preEleOfPara = new Pre { Style = "left:" + (textField.Left - word.Left) + "px;top:" + (textField.Top - word.Top) + "px;", Class = TextStyleClass(textField.Format, textField.RotationAngle) };
                  if (!String.IsNullOrEmpty(textField.HyperLink)) {
                    if (textField.Format.Underline == true) {
                      preEleOfPara.Style = preEleOfPara.Style + "cursor:pointer;";
                    } else {
                      preEleOfPara.Style = preEleOfPara.Style + "cursor:pointer;text-decoration:underline;";
                    }
                    preEleOfPara.Onclick = HyperlinkClickHandler(textField.HyperLink);
                    preEleOfPara.Onmouseover = "RListener()";
                    preEleOfPara.Onmouseout = "AListener()";
                  }
                  preEleOfPara.Value = processText(textField.Text, textField.Format.Font);
                  divWordType.Nodes.Add(preEleOfPara);
                }
                if (divWordType.Nodes.Count == 0) {
                  divWordType.Value = "\u00A0";
                }
                divWordTypes.Nodes.Add(divWordType);
                divSlide.Nodes.Add(divWordTypes);
              }
            }
          }
          break;
        case TextAnimation.ByParagraphs: {
            for (int i = 0; i < shape.TextFrame.TextRange.Paragraphs.Count; i++) {
              Paragraph paragraph = shape.TextFrame.TextRange.Paragraphs[i];
              string visibility = paragraph.PlaceFirst == DopTriState.True ? "" : "opacity:0;";
              Div divParagraphType = new Div { Style = "top:" + paragraph.Top + "px;left:" + paragraph.Left + "px;" + visibility, Id = divShape.Id + "p" + (i + 1), Value = "\u00A0" };
              divSlide.Nodes.Add(divParagraphType);
            }
            for (int i = 0; i < shape.TextFrame.TextRange.Paragraphs.Count; i++) {
              int paragraphPreCount = 1;
              Paragraph paragraph = shape.TextFrame.TextRange.Paragraphs[i];
              string paragraphClass = paragraph.PlaceFirst == DopTriState.True ? "DC1" : "DC0";
              for (int j = 0; j < paragraph.Words.Count; j++) {
                Word word = paragraph.Words[j];
                for (int k = 0; k < word.TextFields.Count; k++) {
                  TextField textField = word.TextFields[k];

                  Div divWordTypes = new Div { Id = divShape.Id + "p" + (i + 1) + "b" + paragraphPreCount++, Style = "top:" + textField.Top + "px;left:" + textField.Left + "px;" };
                  Div divWordType = new Div { Id = divWordTypes.Id + "c", Class = paragraphClass };
                  Pre preEleOfPara = new Pre { Style = "left:0px;top:0px;", Class = TextStyleClass(textField.Format, textField.RotationAngle) };
                  if (!String.IsNullOrEmpty(textField.HyperLink)) {
                    if (textField.Format.Underline == true) {
                      preEleOfPara.Style = preEleOfPara.Style + "cursor:pointer;";
                    } else {
                      preEleOfPara.Style = preEleOfPara.Style + "cursor:pointer;text-decoration:underline;";
                    }
                    preEleOfPara.Onclick = HyperlinkClickHandler(textField.HyperLink);
                    preEleOfPara.Onmouseover = "RListener()";
                    preEleOfPara.Onmouseout = "AListener()";
                  }
                  preEleOfPara.Value = processText(textField.Text, textField.Format.Font);
                  divWordType.Nodes.Add(preEleOfPara);
                  divWordTypes.Nodes.Add(divWordType);
                  divSlide.Nodes.Add(divWordTypes);
                }
              }
            }
          }
          break;
      }
    }

    private void ProcessShapeTypeTextOnly(Div shapeDiv, Shape shape) {
      //all ShapeTypeTextOnly are handled with other ShapeTypes(which also contains text)
    }

    #endregion

    #region AnimationProcessing

    /// <summary>
    /// Builds the schedule entry for the current slide. Without effect groups it returns a complete
    /// entry; otherwise it returns one left open, which ConvertSlide closes with "}},". Times given
    /// in seconds become whole milliseconds by truncation, e.g. 0.75 s gives 750.
    /// </summary>
    private string CreateAnimationStringFromDopSequence(TimeLine timeLine, Transition transition) {
      DopSequence dopSequence = timeLine.DopSequence;
      bool autoMode = timeLine.AutoMode;
      if (LogHelper.Logger.IsDebugEnabled == true) {
        LogHelper.Logger.Debug("start CreateAnimationStringFromDopSequence");
      }
      StringBuilder animationScheduleString = new StringBuilder();
      animationScheduleString.Append("s" + _slideNo + ":{t:");
      int moreTransitionOffset = 0;
      int effectGroupCount = dopSequence.EffectGroups.Count;
      // Four fixed forms cover slides without effects: transition with auto advance, transition
      // only, auto advance only, and neither. Auto advance adds one timed step c0 of
      // AutoAdvanceDuration, e.g. 2.5 s gives i:2500 with c1 and c2 of 2500.
      if (effectGroupCount == 0) {
        if (transition.EffectName != null) {
          if (timeLine.AutoMode == true) {
            int time = (int)(timeLine.AutoAdvanceDuration * 1000);
            return "s" + _slideNo + ":{t:{i:" + GetTransitionString(transition) + ",n:1},g:0,a:1,f:0,c:{i:1,c0:{i:"
                   + time + ",c0:{c0:0,c1:" + time + ",c2:" + time + ",c4:'n',v:0}}}}";
          }
          string transString = "s" + _slideNo + ":{t:{i:" + GetTransitionString(transition)
                               + ",n:0},g:0,a:0,f:0,c:0}";
          if (LogHelper.Logger.IsDebugEnabled == true) {
            LogHelper.Logger.Debug("end CreateAnimationStringFromDopSequence");
          }
          return transString;
        }
        if (timeLine.AutoMode == true) {
          int time = (int)(timeLine.AutoAdvanceDuration * 1000);
          string autoString = "s" + _slideNo + ":{t:{i:0,c:0,n:1},g:0,a:1,f:0,c:{i:1,c0:{i:"
                              + time + ",c0:{c0:0,c1:" + time + ",c2:" + time + ",c4:'n',v:0}}}}";
          if (LogHelper.Logger.IsDebugEnabled == true) {
            LogHelper.Logger.Debug("end CreateAnimationStringFromDopSequence");
          }
          return autoString;
        }
        // With neither a transition nor auto advance, the entry has a 1000 ms transition slot, c:1
        // and no timed steps.
        return "s" + _slideNo + ":{t:{i:1000,c:1,v:0,n:0},g:0,a:0,f:0,c:0}";
      }
      // n is 1 when the next step starts without a click: in auto mode, or when the first effect
      // does not start OnClick.
      if (transition.EffectName != null) {
        if (autoMode) {
          animationScheduleString.Append("{i:" + GetTransitionString(transition) + ",n:1},g:0,a:1,f:0,c:{i:" + effectGroupCount);
          // In auto mode a first group that waits for a click is preceded by an extra timed step
          // c0 of that group's AutoAdvanceDelay, here and in the branch without a transition.
          // moreTransitionOffset then shifts the group keys to c1, c2, ...
          if (dopSequence.EffectGroups[0].Effects[0].Start == StartType.OnClick) {
            moreTransitionOffset = 1;
            animationScheduleString.Append(",c0:{i:"
                                           + (int)(dopSequence.EffectGroups[0].AutoAdvanceDelay * 1000)
                                           + ",c0:{c0:0,c1:"
                                           + (int)(dopSequence.EffectGroups[0].AutoAdvanceDelay * 1000)
                                           + ",c2:" + (int)(dopSequence.EffectGroups[0].AutoAdvanceDelay * 1000)
                                           + ",c3:0,c4:'n',v:0}}");
          }
        } else if (dopSequence.EffectGroups[0].Effects[0].Start != StartType.OnClick) {
          animationScheduleString.Append("{i:" + GetTransitionString(transition) + ",n:1},g:0,a:0,f:0,c:{i:" + effectGroupCount);
        } else {
          animationScheduleString.Append("{i:" + GetTransitionString(transition) + ",n:0},g:0,a:0,f:0,c:{i:" + effectGroupCount);
        }
      } else if (autoMode == true) {
        animationScheduleString.Append("{i:0,c:0,v:0,n:1},g:0,a:1,f:0,c:{i:" + effectGroupCount);
        if (dopSequence.EffectGroups[0].Effects[0].Start == StartType.OnClick) {
          moreTransitionOffset = 1;
          animationScheduleString.Append(",c0:{i:" + (int)(dopSequence.EffectGroups[0].AutoAdvanceDelay * 1000) + ",c0:{c0:0,c1:" + (int)(dopSequence.EffectGroups[0].AutoAdvanceDelay * 1000) + ",c2:" + (int)(dopSequence.EffectGroups[0].AutoAdvanceDelay * 1000) + ",c3:0,c4:'n',v:0}}");
        }
      } else if (dopSequence.EffectGroups[0].Effects[0].Start != StartType.OnClick) {
        animationScheduleString.Append("{i:0,c:1,v:0,n:1},g:0,a:0,f:0,c:{i:" + effectGroupCount);
      } else {
        animationScheduleString.Append("{i:0,c:1,v:0,n:0},g:0,a:0,f:0,c:{i:" + effectGroupCount);
      }
      for (int effectGroupIndex = 0; effectGroupIndex < effectGroupCount; effectGroupIndex++) {
        if (LogHelper.Logger.IsDebugEnabled == true) {
          LogHelper.Logger.Debug("effectGroupIndex :" + effectGroupIndex);
        }
        EffectGroup effectGroup = dopSequence.EffectGroups[effectGroupIndex];
        animationScheduleString.Append(",c" + (effectGroupIndex + moreTransitionOffset) + ":{");
        int time;
        // A group's length i runs until the next group starts: its own Duration plus the next
        // group's AutoAdvanceDelay, or plus DelayAtEndOfSlide for the last group. Example:
        // Duration 0.5 s and a next delay of 1 s give i:1500.
        if (effectGroupCount == effectGroupIndex + 1) {
          time = (int)((dopSequence.DelayAtEndOfSlide + dopSequence.EffectGroups[effectGroupIndex].Duration) * 1000);
        } else {
          time = (int)((dopSequence.EffectGroups[effectGroupIndex + 1].AutoAdvanceDelay + effectGroup.Duration) * 1000);
        }
        animationScheduleString.Append("i:" + time + ",");

        int effectIndex;
        for (effectIndex = 0; effectIndex < effectGroup.Effects.Count; effectIndex++) {
          if (LogHelper.Logger.IsDebugEnabled == true) {
            LogHelper.Logger.Debug("effectIndex :" + effectIndex);
          }
          animationScheduleString.Append("c" + effectIndex + ":{");
          Effect effect = effectGroup.Effects[effectIndex];

          // e0 codes the target: 1 the shape, 2 one paragraph, 3 the text, 4 shape and text. e1
          // codes the text unit: 2 paragraphs, 3 words, and for ByTextField 1 when the shape's own
          // text animation is also ByTextField, else 4.
          switch (effect.EffectAppliedTo) {
            case EffectAppliedTo.Text:
              // The shape id is written bare here and in Shape effects, but quoted with a "p"
              // suffix for paragraph and shape-and-text targets.
              animationScheduleString.Append("c0:" + effect.ShapeId +
                                             ",c1:" + (int)(effect.DopDelay * 1000) +
                                             ",c2:" + (int)(effect.Speed * 1000) + ",c3:" +
                                             effect.RepeatCount + "," + FindEffectName(effect) +
                                             ",v:0,e0:3,");
              switch (effect.TextAnimation) {
                case TextAnimation.ByTextField:
                  animationScheduleString.Append("e1:" + (effect.Shape.TextAnimation == TextAnimation.ByTextField ? "1" : "4") + ",");
                  break;
                case TextAnimation.ByParagraphs:
                  animationScheduleString.Append("e1:2,e3:" + GetParagraphId(effect.Shape) + ",");
                  break;
                case TextAnimation.ByWords:
                  animationScheduleString.Append("e1:3,e3:" + GetParagraphId(effect.Shape) + ",");
                  break;
              }                                                                                                          // end switch
              // e2 is multiplied by 1000 but not cast to int, so it keeps any fraction, unlike the
              // truncated times above.
              animationScheduleString.Append("e2:" + (effect.DelayBetWeenLettersOrWords * 1000));
              animationScheduleString.Append("},");
              break;
            case EffectAppliedTo.ParagraphText:
              animationScheduleString.Append("c0:'" + effect.ShapeId + 'p' + effect.ParagarphIndex + "',c1:" + (int)(effect.DopDelay * 1000) +
                                             ",c2:" + (int)(effect.Speed * 1000) + ",c3:" + effect.RepeatCount + "," +
                                             FindEffectName(effect) + ",v:0,e0:2,");
              switch (effect.TextAnimation) {
                case TextAnimation.ByTextField:
                  animationScheduleString.Append("e1:" + (effect.Shape.TextAnimation == TextAnimation.ByTextField ? "1" : "4") + ",");
                  break;
                case TextAnimation.ByParagraphs:
                  animationScheduleString.Append("e1:2,");
                  break;
                case TextAnimation.ByWords:
                  animationScheduleString.Append("e1:3,");
                  break;
              }
              // e3 names the single paragraph block, e.g. ['s3s7p2'].
              animationScheduleString.Append("e2:" + effect.DelayBetWeenLettersOrWords * 1000 + ",e3:['s" + _slideNo + "s" + effect.ShapeId + "p" + effect.ParagarphIndex + "']");
              animationScheduleString.Append("},");
              break;
            case EffectAppliedTo.ShapeAndText:
              animationScheduleString.Append("c0:'" + effect.ShapeId + "p1',c1:" + (int)(effect.DopDelay * 1000) +
                                                              ",c2:" + (int)(effect.Speed * 1000) + ",c3:" + effect.RepeatCount +
                                                              "," + FindEffectName(effect) + ",v:0,e0:4,");
              switch (effect.TextAnimation) {
                case TextAnimation.ByTextField:
                  // e3 names the "p1" text block built by
                  // ProcessShapeTypeImageWithTextEffectOnShapeOrText, e.g. ['s3s7p1'].
                  animationScheduleString.Append("e1:" + (effect.Shape.TextAnimation == TextAnimation.ByTextField ? "1" : "4") + ",e3:['s"+ _slideNo +"s" + effect.ShapeId + "p1'],");
                  break;
                case TextAnimation.ByParagraphs:
                  animationScheduleString.Append("e1:2,e3:" + GetParagraphId(effect.Shape) + ",");
                  break;
                case TextAnimation.ByWords:
                  animationScheduleString.Append("e1:3,e3:" + GetParagraphId(effect.Shape) + ",");
                  break;
              }
              animationScheduleString.Append("e2:" + (effect.DelayBetWeenLettersOrWords * 1000));
              animationScheduleString.Append("},");
              break;
            case EffectAppliedTo.Shape:
              animationScheduleString.Append("c0:" + effect.ShapeId +
                                                     ",c1:" + (int)(effect.DopDelay * 1000) + ",c2:" +
                                                     (int)(effect.Speed * 1000) + ",c3:" + effect.RepeatCount + "," +
                                                     FindEffectName(effect) + ",v:0,e0:1},");
              break;
          }                                                                                                          // end switch
        }                                                                                                            // end for

        // In auto mode each group ends with one more timed step keyed after its last effect, e.g.
        // c2 after effects c0 and c1, lasting as long as the group's i. Without auto mode the
        // trailing commas left by "}," or "i:...," are trimmed so the group object closes cleanly.
        if (autoMode) {
          if (effectGroupIndex != effectGroupCount - 1) {
            animationScheduleString.Append("c" + effectIndex + ":{c0:0,c1:" +
                                           (int)((effectGroup.Duration + dopSequence.EffectGroups[effectGroupIndex + 1].AutoAdvanceDelay) * 1000) + ",c2:" +
                                           (int)((effectGroup.Duration + dopSequence.EffectGroups[effectGroupIndex + 1].AutoAdvanceDelay) * 1000) + ",c4:'n',v:0}");
          } else {
            animationScheduleString.Append("c" + effectIndex + ":{c0:0,c1:" +
                                           (int)((dopSequence.DelayAtEndOfSlide + effectGroup.Duration) * 1000) + ",c2:" +
                                           (int)((dopSequence.DelayAtEndOfSlide + effectGroup.Duration) * 1000) + ",c4:'n',v:0}");
          }
        } else {
          while (animationScheduleString.Length > 0 && animationScheduleString[animationScheduleString.Length - 1] == ',') {
            animationScheduleString.Length--;
          }
        }
        animationScheduleString.Append("}");
      }                                                                                                              // end for
      if (LogHelper.Logger.IsDebugEnabled == true) {
        LogHelper.Logger.Debug("end CreateAnimationStringFromDopSequence");
      }
      return animationScheduleString.ToString();
    }

    /// <summary>
    /// Returns the type part of an effect entry: c4 the category (1 entrance, 2 exit, 3 emphasis, 4
    /// motion path, 5 video, 8 audio), c5 the effect name without spaces or a media action code, c6
    /// an optional clip or target name, and s0 to s5 extra values. For entrance, emphasis, exit and
    /// motion path effects, building the string also converts an existing sound file and advances
    /// the clip counter. Types without a case give an empty string.
    /// </summary>
    private string FindEffectName(Effect effect) {
      string effectString = "c4:";
      string soundfile = effect.SoundFile;
      string shapeIdOfEffect = effect.ShapeId;
      switch (effect.AnimType) {
        case AnimType.Entrance:
          effectString = effectString + "1,c5:'" + effect.Name.Replace(" ", string.Empty) + "'";
          if (!string.IsNullOrEmpty(soundfile)) {
            if (System.IO.File.Exists(soundfile)) {
              // The clip is named "a" plus the counter, e.g. the third effect sound converted in
              // an output becomes a2.
              effectString = effectString + ",c6:'a" + _animationAudioFilesCount + "'";
              MediaConverter convertAudio = new MediaConverter(soundfile,
                                                               "a" + _animationAudioFilesCount);
              convertAudio.AudioConversion();
              _animationAudioFilesCount++;
            }
          }
          if (!string.IsNullOrEmpty(effect.Direction)) {
            effectString = effectString + ",s0:" + effect.Direction;
          } else {
            effectString = effectString + ",s0:0";
          }
          break;
        case AnimType.Emphasis: {
            effectString = effectString + "3,c5:'" + effect.Name.Replace(" ", string.Empty) + "'";
            if (!string.IsNullOrEmpty(soundfile) && (System.IO.File.Exists(soundfile))) {
              effectString = effectString + ",c6:'a" + _animationAudioFilesCount + "'";
              MediaConverter convertAudio = new MediaConverter(soundfile,
                                                               "a" + _animationAudioFilesCount);
              convertAudio.AudioConversion();
              _animationAudioFilesCount++;
            }
            effectString += effect.AutoReverse ? ",c7:1" : ",c7:0";
            if (!string.IsNullOrEmpty(effect.Direction)) {
              effectString = effectString + ",s0:" + effect.Direction;
            } else {
              effectString = effectString + ",s0:0";
            }
            // FromArgb splits the stored value, and the components are written into s4 in the
            // order B, G, R.
            Color colortemp = Color.FromArgb((int)effect.ExtraInfo.ToColor);
            effectString = effectString + ",s1:" + effect.ExtraInfo.By + ",s2:" + effect.ExtraInfo.ByX + ",s3:" + effect.ExtraInfo.ByY + ",s4:[" +
                           colortemp.B + "," + colortemp.G + "," + colortemp.R + "],s5:" + effect.ExtraInfo.To;
            break;
          }
        case AnimType.Exit:
          effectString = effectString + "2,c5:'" + effect.Name.Replace(" ", string.Empty) + "'";
          if (!string.IsNullOrEmpty(soundfile)) {
            if (System.IO.File.Exists(soundfile)) {
              effectString = effectString + ",c6:'a" + _animationAudioFilesCount + "'";
              MediaConverter convertAudio = new MediaConverter(soundfile,
                                                               "a" + _animationAudioFilesCount);
              convertAudio.AudioConversion();
              _animationAudioFilesCount++;
            }
          }
          if (!string.IsNullOrEmpty(effect.Direction)) {
            effectString = effectString + ",s0:" + effect.Direction;
          } else {
            effectString = effectString + ",s0:0";
          }
          break;
        case AnimType.MotionPath: {
            effectString += "4,c5:'MotionPath'";
            if (!string.IsNullOrEmpty(soundfile)) {
              if (System.IO.File.Exists(soundfile)) {
                effectString = effectString + ",c6:'a" + _animationAudioFilesCount + "'";
                MediaConverter convertAudio = new MediaConverter(soundfile,
                                                                 "a" + _animationAudioFilesCount);
                convertAudio.AudioConversion();
                _animationAudioFilesCount++;
              }
            }
            effectString += effect.AutoReverse ? ",c7:1" : ",c7:0";
            effectString = effectString + ",s0:'" + effect.MotionPathData + "',s1:" +
                           (effect.ReversePathDirection ? 1 : 0);
            break;
          }
        // Video actions use c5 5 play, 6 pause, 7 stop and target c6, the shape div id
        // "s<slide>s<shapeId>". s0 is StopPlayingAfterSlide, with zero or negative values written
        // as 1.
        case AnimType.VideoPlay:
          VideoEffect videoPlayEffect = (VideoEffect)effect.MediaEffect;
          effectString = effectString + "5,c5:5,c6:'s" + _slideNo + "s" + shapeIdOfEffect + "',s0:";
          int stopTimePlay = videoPlayEffect.StopPlayingAfterSlide;
          if (stopTimePlay <= 0) {
            effectString += 1;
          } else {
            effectString = effectString + stopTimePlay;
          }
          break;
        case AnimType.VideoPause:
          VideoEffect videoPauseEffect = (VideoEffect)effect.MediaEffect;
          effectString = effectString + "5,c5:6,c6:'s" + _slideNo + "s" + shapeIdOfEffect + "',s0:";
          int stopTimePause = videoPauseEffect.StopPlayingAfterSlide;
          if (stopTimePause <= 0) {
            effectString += 1;
          } else {
            effectString = effectString + stopTimePause;
          }
          break;
        case AnimType.VideoStop:
          VideoEffect videoStopEffect = (VideoEffect)effect.MediaEffect;
          effectString = effectString + "5,c5:7,c6:'s" + _slideNo + "s" + shapeIdOfEffect + "',s0:";
          int stopTimeStop = videoStopEffect.StopPlayingAfterSlide;
          if (stopTimeStop <= 0) {
            effectString += 1;
          } else {
            effectString = effectString + stopTimeStop;
          }
          break;
        // Audio actions use c5 8 play, 9 pause, 0 stop and target the "as<slide>s<shapeId>" name
        // under which ProcessShapeTypeAudio converts the sound. Zero or negative stop values are
        // written as 1.
        case AnimType.AudioPlay:
          AudioEffect audioPlayEffect = (AudioEffect)effect.MediaEffect;
          effectString = effectString + "8,c5:8,c6:'as" + _slideNo + "s" + shapeIdOfEffect + "',s0:";
          int stopTimeAudioPlay = audioPlayEffect.StopPlayingAfterSlide;
          if (stopTimeAudioPlay <= 0) {
            effectString += 1;
          } else {
            effectString = effectString + stopTimeAudioPlay;
          }
          break;
        case AnimType.AudioPause:
          AudioEffect audioPauseEffect = (AudioEffect)effect.MediaEffect;
          effectString = effectString + "8,c5:9,c6:'as" + _slideNo + "s" + shapeIdOfEffect + "',s0:";
          int stopTimeAudioPause = audioPauseEffect.StopPlayingAfterSlide;
          if (stopTimeAudioPause <= 0) {
            effectString += 1;
          } else {
            effectString = effectString + stopTimeAudioPause;
          }
          break;
        case AnimType.AudioStop:
          AudioEffect audioStopEffect = (AudioEffect)effect.MediaEffect;
          effectString = effectString + "8,c5:0,c6:'as" + _slideNo + "s" + shapeIdOfEffect + "',s0:";
          int stopTimeAudioStop = audioStopEffect.StopPlayingAfterSlide;
          if (stopTimeAudioStop <= 0) {
            effectString += 1;
          } else {
            effectString = effectString + stopTimeAudioStop;
          }
          break;
        default:
          return string.Empty;
      }
      return effectString;
    }

    /// <summary>
    /// Returns the text that follows "{i:" in a transition slot: the speed in whole milliseconds,
    /// then a c object with the effect name and direction. Example: speed 0.7 and name Fade give
    /// "700,c:{c0:0,c1:0,c2:700,c3:1,c4:-1,c5:'Fade',s0:&lt;direction&gt;},v:0".
    /// </summary>
    private string GetTransitionString(Transition transition) {
      return (int)(transition.Speed * 1000) +
             ",c:{c0:0,c1:0,c2:" +
             (int)(transition.Speed * 1000) +
             ",c3:1,c4:-1,c5:'" + transition.EffectName + "',s0:" + transition.Direction +
             "},v:0";
    }

    #endregion

    #region Helper Methods

    /// <summary>
    /// Lists the ids of all of a shape's paragraph divs as a JavaScript array, e.g. slide 3, shape
    /// 7 with two paragraphs gives ['s3s7p1','s3s7p2']. A shape without paragraphs gives [].
    /// </summary>
    private string GetParagraphId(Shape shape) {
      string paragraphIds = "[";
      int paragraphCount = shape.TextFrame.TextRange.Paragraphs.Count + 1;
      string parentShapeId = shape.Id;

      for (int i = 1; i < paragraphCount; i++) {
        paragraphIds = paragraphIds + "'s" + _slideNo + "s" + parentShapeId + "p" + i + "',";
      }
      if (paragraphIds != "") return paragraphIds.TrimEnd(',') + "]";
      return "0";
    }

    /// <summary>
    /// Returns the class list for a text field: "pre" plus the index of its format in
    /// _textFieldFormatList, adding the format on first use, and a rotation class for a non-zero
    /// angle, e.g. "pre3 preR45". Formats are matched with Format's == operator, so that operator
    /// decides which fields share a class.
    /// </summary>
    private string TextStyleClass(Format format, float angle) {
      string textStyleClass = "";

      int styleClassIndex = _textFieldFormatList.FindIndex(delegate(Format item) { return item == format; });
      if (styleClassIndex >= 0) {
        textStyleClass = textStyleClass + "pre" + styleClassIndex;
      } else {
        _textFieldFormatList.Add(format);
        textStyleClass = textStyleClass + "pre" + (_textFieldFormatList.Count - 1);
      }
      if (angle != 0) {
        textStyleClass = textStyleClass + " " + EqualityCheckerForRotationAngle(angle);
      }
      return textStyleClass;
    }

    /// <summary>
    /// Returns the class for an angle and creates it on first use. "." becomes "d" so the name
    /// stays a single CSS class, e.g. 12.5 gives preR12d5 and -30 gives preR-30. Angles are
    /// compared exactly.
    /// </summary>
    private string EqualityCheckerForRotationAngle(float angle) {
      for (int i = 0; i < _textFieldFormatListForRotation.Count; i++) {
        if (_textFieldFormatListForRotation[i].Angle == angle) {
          return _textFieldFormatListForRotation[i].ClassName;
        }
      }
      TextFieldFormatForRotation rotationFormat = new TextFieldFormatForRotation {
        Angle = angle,
        ClassName = "preR" + angle.ToString(CultureInfo.InvariantCulture).Replace('.', 'd')
      };
      _textFieldFormatListForRotation.Add(rotationFormat);

      return rotationFormat.ClassName;
    }

    /// <summary>
    /// Returns the CSS font declarations for a format when fonts are embedded. It takes the closest
    /// embedded face, trying bi, b, i, r in that order for bold italic, and supplies the missing
    /// weight or style through CSS. Example: bold italic with only a regular face gives
    /// "font-weight:bold;font-style:italic;font-family:MyFontr;". Each face used is recorded
    /// through FontCollectionCreator. With no face at all, the font is named as given.
    /// </summary>
    private string FontNameAndStyle(Format format) {
      string fontName = format.Font;
      string fontStringWithoutWhiteSpace = fontName.Replace(" ", String.Empty);
      //4 times check has to be made : b, i, bi, r
      if (format.Bold == true && format.Italic == true) {
        if (ObjPresentation.Fonts[fontName, Decoration.BoldItalic] != null) {
          FontCollectionCreator(fontName, Decoration.BoldItalic);
          return "font-family:" + fontStringWithoutWhiteSpace + "bi;";
        }
        if (ObjPresentation.Fonts[fontName, Decoration.Bold] != null) {
          FontCollectionCreator(fontName, Decoration.Bold);
          return "font-style:italic;font-family:" + fontStringWithoutWhiteSpace + "b;";
        }
        if (ObjPresentation.Fonts[fontName, Decoration.Italic] != null) {
          FontCollectionCreator(fontName, Decoration.Italic);
          return "font-weight:bold;font-family:" + fontStringWithoutWhiteSpace + "i;";
        }
        if (ObjPresentation.Fonts[fontName, Decoration.Regular] != null) {
          FontCollectionCreator(fontName, Decoration.Regular);
          return "font-weight:bold;font-style:italic;font-family:" + fontStringWithoutWhiteSpace + "r;";
        }
        return "font-weight:bold;font-style:italic;font-family:" + fontName;
      }
      if (format.Bold == true) {
        if (ObjPresentation.Fonts[fontName, Decoration.Bold] != null) {
          FontCollectionCreator(fontName, Decoration.Bold);
          return "font-family:" + fontStringWithoutWhiteSpace + "b;";
        }
        if (ObjPresentation.Fonts[fontName, Decoration.Regular] != null) {
          FontCollectionCreator(fontName, Decoration.Regular);
          return "font-weight:bold;font-family:" + fontStringWithoutWhiteSpace + "r;";
        }
        return "font-weight:bold;font-family:" + fontName;
      }
      if (format.Italic == true) {
        if (ObjPresentation.Fonts[fontName, Decoration.Italic] != null) {
          FontCollectionCreator(fontName, Decoration.Italic);
          return "font-family:" + fontStringWithoutWhiteSpace + "i;";
        }
        if (ObjPresentation.Fonts[fontName, Decoration.Regular] != null) {
          FontCollectionCreator(fontName, Decoration.Regular);
          return "font-style:italic;font-family:" + fontStringWithoutWhiteSpace + "r;";
        }
        return "font-style:italic;font-family:" + fontName;
      }
      //no check for bold italic as already bold check has been made
      //all combination must be ruled out except for regular
      if (ObjPresentation.Fonts[fontName, Decoration.Regular] != null) {
        FontCollectionCreator(fontName, Decoration.Regular);
        return "font-family:" + fontStringWithoutWhiteSpace + "r;";
      }
      return "font-family:" + fontName;
    }

    /// <summary>
    /// Marks a face as used in _listFontDetails, setting the flag in an existing record or
    /// appending a new record. Example: bold for a new "My Font" appends "My Font","f","t","f","f",
    /// and a later regular call sets the second entry to "t". Names are compared exactly, spaces
    /// included.
    /// </summary>
    private void FontCollectionCreator(string name, Decoration decoration) {
      //checks whether the details has been already present in list (in which case marked)
      //else new entry added
      for (int i = 0; i < _listFontDetails.Count; i = i + 5) {
        if (_listFontDetails[i] == name) {
          switch (decoration) {
            case Decoration.Regular:
              _listFontDetails[i + 1] = "t";
              return;
            case Decoration.Bold:
              _listFontDetails[i + 2] = "t";
              return;
            case Decoration.Italic:
              _listFontDetails[i + 3] = "t";
              return;
            case Decoration.BoldItalic:
              _listFontDetails[i + 4] = "t";
              return;
          }
        }
      }
      _listFontDetails.Add(name);
      _listFontDetails.Add("f");
      _listFontDetails.Add("f");
      _listFontDetails.Add("f");
      _listFontDetails.Add("f");
      switch (decoration) {
        case Decoration.Regular:
          _listFontDetails[_listFontDetails.Count - 4] = "t";
          break;
        case Decoration.Bold:
          _listFontDetails[_listFontDetails.Count - 3] = "t";
          break;
        case Decoration.Italic:
          _listFontDetails[_listFontDetails.Count - 2] = "t";
          break;
        case Decoration.BoldItalic:
          _listFontDetails[_listFontDetails.Count - 1] = "t";
          break;
      }
    }

    /// <summary>
    /// Turns a link into an hwr(...) call: "#5" gives hwr(this,0,5), "#intro" gives
    /// hwr(this,0,'intro'), and anything else gives hwr(this,1,'...') with the text escaped. The
    /// string must not be empty, because its first character is read; callers check with
    /// IsNullOrEmpty first.
    /// </summary>
    private static string HyperlinkClickHandler(string hyperLink) {
      if (hyperLink[0] == '#') {
        string target = hyperLink.Substring(1);
        int slideIndex;
        if (int.TryParse(target, NumberStyles.Integer, CultureInfo.InvariantCulture, out slideIndex)) {
          return "hwr(this,0," + slideIndex.ToString(CultureInfo.InvariantCulture) + ")";
        }
        return "hwr(this,0,'" + EscapeJsString(target) + "')";
      }
      return "hwr(this,1,'" + EscapeJsString(hyperLink) + "')";
    }

    private static string EscapeJsString(string value) {
      StringBuilder escaped = new StringBuilder(value.Length);
      foreach (char c in value) {
        switch (c) {
          case '\\':
            escaped.Append("\\\\");
            break;
          case '\n':
            escaped.Append("\\n");
            break;
          case '\r':
            escaped.Append("\\r");
            break;
          case '\'':
          case '"':
          case '<':
          case '>':
          case '&':
          case '\u2028':
          case '\u2029':
            escaped.Append("\\u").Append(((int)c).ToString("x4", CultureInfo.InvariantCulture));
            break;
          default:
            if (c < ' ') {
              escaped.Append("\\u").Append(((int)c).ToString("x4", CultureInfo.InvariantCulture));
            } else {
              escaped.Append(c);
            }
            break;
        }
      }
      return escaped.ToString();
    }

    /// <summary>
    /// Prepares the text of a pre. Whitespace-only text becomes one non-breaking space. Text in the
    /// four symbol fonts named below is mapped character by character through that font's table in
    /// FontCharacterStructrue, for codes from 32 up to a per-font bound (255, 249 or 240). Other
    /// characters and other fonts pass through unchanged.
    /// </summary>
    private string processText(string text, string font) {
      if (text.Trim() == "") {
        return "\u00A0";
      }
      string processed = "";
      switch (font) {
        case "Webdings":
          FontCharacterStructrue webdingsCharacterSet = new FontCharacterStructrue();
          for (int i = 0; i < text.Length; i++) {
            int ci = char.ConvertToUtf32(text, i);
            if (ci > 31 && ci < 256) {
              processed = processed + (char)(webdingsCharacterSet.Webdings[ci]);
            } else {
              processed = processed + text[i];
            }
          }
          break;
        case "Wingdings":
          FontCharacterStructrue wingdingsCharacterSet = new FontCharacterStructrue();
          for (int i = 0; i < text.Length; i++) {
            int ci = char.ConvertToUtf32(text, i);
            if (ci > 31 && ci < 256) {
              processed = processed + (char)(wingdingsCharacterSet.Wingdings[ci]);
            } else {
              processed = processed + text[i];
            }
          }
          break;
        case "Wingdings 2":
          FontCharacterStructrue wingdings2CharacterSet = new FontCharacterStructrue();
          for (int i = 0; i < text.Length; i++) {
            int ci = char.ConvertToUtf32(text, i);
            if (ci > 31 && ci < 250) {
              processed = processed + (char)(wingdings2CharacterSet.Wingdings2[ci]);
            } else {
              processed = processed + text[i];
            }
          }
          break;
        case "Wingdings 3":
          FontCharacterStructrue wingdings3CharacterSet = new FontCharacterStructrue();
          for (int i = 0; i < text.Length; i++) {
            int ci = char.ConvertToUtf32(text, i);
            if (ci > 31 && ci < 241) {
              processed = processed + (char)(wingdings3CharacterSet.Wingdings3[ci]);
            } else {
              processed = processed + text[i];
            }
          }
          break;
        default:
          processed = text;
          break;
      }
      return processed;
    }
    #endregion
        
    #region Structures
    /// <summary>
    /// Pairs a rotation angle with its generated class name; kept in
    /// _textFieldFormatListForRotation.
    /// </summary>
    private struct TextFieldFormatForRotation {
      public float Angle;
      public string ClassName;
    } 
    #endregion
  }
}
