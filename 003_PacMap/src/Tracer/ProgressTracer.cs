/*
 * Turns progress reports into calls on Program.ProgressBar. A report with a status other than
 * Ready below 100% starts an operation, later reports with a changed percentage update it, and the
 * first 100% report completes it and allows a new one to start. The status comes in UserState as
 * an AppStatus; anything else counts as Ready.
 */
using System.Collections.Generic;
using System.ComponentModel;

using PacMap.Packet;

/// <summary>
/// Classes that counts progress and estimated time for a user loading or saving file
/// </summary>
namespace PacMap.Tracer
{
    public class ProgressTracer
    {
	    private AppStatus lastState;
	    private int lastPercentage;
        
	    IDictionary<AppStatus, string> translateStatus = new Dictionary<AppStatus, string>()
	    {
		    { AppStatus.Ready, "" },
		    { AppStatus.ReadingFile, "Reading file" },
		    { AppStatus.SavingFile, "Saving file" },
		    { AppStatus.Working, "Working" },
		    { AppStatus.AnonMappings, "Making Anonmapping" },
	    };
        
	    private string text = "";
	    private bool activated;
	    private bool completed;

        public void Status(object sender, ProgressChangedEventArgs e)
	    {
		    AppStatus status = AppStatus.Ready; // appstatus zero (0) stands for ready, so is default value

		    AppStatus? reportedStatus = e.UserState as AppStatus?;
		
		    if(reportedStatus != null)
		    {
			    status = reportedStatus.Value;
		    }

		    if(status != lastState)
		    {
			    // Every reported status must appear in translateStatus, or the indexer throws
			    // KeyNotFoundException.
			    text = translateStatus[status];
			    lastState = status;
		    }

		    // A 100% report that arrives before any operation was started matches no branch and is
		    // ignored.
		    if(status != AppStatus.Ready && !activated && e.ProgressPercentage != 100)
		    {
			    Program.ProgressBar.NewOperation(text);
			    activated = true;
			    completed = false;
		    }

		    else if(status != AppStatus.Ready && e.ProgressPercentage != lastPercentage 
			    && activated && e.ProgressPercentage != 100)
		    {
			    Program.ProgressBar.ShowProgressOperation(sender, e);
		    }

		    else if(status != AppStatus.Ready && e.ProgressPercentage != lastPercentage
			    && activated && e.ProgressPercentage == 100 && !completed)
		    {
			    Program.ProgressBar.CompleteOperation();
			    completed = true;
			    activated = false;
		    }
        }
    }
}
