/*
 * Hosts a progress bar with a message label and a percent label, run either in indeterminate mode
 * or as a stepped bar. Callers first call initIndeterminate or init, which drop any earlier
 * started and stopped handlers, attach the new ones and clear the terminated flag. start then
 * raises the started handlers, and each tick advances the stepped bar and refreshes both labels
 * and CurrentPercentValue. Reaching the maximum, or calling stopIndeterminate, raises the stopped
 * handlers and then detaches all handlers. terminate detaches them without raising anything and
 * makes tick throw. The start, stop, init, terminate and tick methods all lock on the instance.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace TalnoVan
{
  /// <summary>
  /// Interaction logic for ProgressBarOwner.xaml
  /// </summary>
  public partial class ProgressBarOwner : UserControl
  {
    #region public interface
    public delegate void ProgressBarOwnerStarted(object owner);
    public delegate void ProgressBarOwnerStopped(object owner);

    /// <summary>
    /// Holds progress as a fraction rather than a percentage, where 1 means the value reached the
    /// maximum.
    /// </summary>
    public static DependencyProperty CurrentPercentValueProperty = 
      DependencyProperty.Register("CurrentPercentValue", typeof (double), typeof (ProgressBarOwner), new PropertyMetadata(default(double)));

    /// <summary>
    /// Amount added to the bar value on each tick.
    /// </summary>
    private int step { get; set; }
    private string text { get; set; }
    private bool usePercentLabel { get; set; }
    private bool isTerminated { get; set; }

    public ProgressBarOwner()
    {
      InitializeComponent();
      // Starts terminated, so tick throws until an init method has run.
      isTerminated = true;
      // Sets the bar size on the converter resource so its margins centre a 100 by 20 bar.
      var con = FindResource("MarginConverterObject") as MarginConverter;
      con.progressBarSize = new Size(100, 20);
    }

    public bool IsIndeterminate
    {
      get { return progressBar.IsIndeterminate; }
    }

    public double CurrentPercentValue
    {
      get { return (double)GetValue(CurrentPercentValueProperty); }
      set { SetValue(CurrentPercentValueProperty, value); }
    }

    private void OnLoaded(object sender, RoutedEventArgs e)
    {
    }

    public void stopIndeterminate()
    {
      lock (this)
      {
        if (OnStopped != null)
          OnStopped(this);
        cleanEvents_();
      }
    }

    public void start()
    {
      lock (this)
      {
        if (OnStarted != null)
          OnStarted(this);
      }
    }

    public void terminate()
    {
      lock (this)
      {
        cleanEvents_();
        isTerminated = true;
      }
    }

    public void initIndeterminate(ProgressBarOwnerStarted onStartedDelegate, ProgressBarOwnerStopped onStoppedDelegate, string text)
    {
      lock (this)
      {
        // Clearing first keeps handlers from an earlier run from firing for this one.
        cleanEvents_();
        subscribeEvents_(onStartedDelegate, onStoppedDelegate);
        label.Content = text;
        progressBar.IsIndeterminate = true;
        CurrentPercentValue = 0.0;
        isTerminated = false;
      }
    }

    public void init(int min, int max, int step, ProgressBarOwnerStarted onStartedDelegate, ProgressBarOwnerStopped onStoppedDelegate, string text, bool usePercentLabel_ = false)
    {
      lock (this)
      {
        progressBar.IsIndeterminate = false;
        cleanEvents_();
        subscribeEvents_(onStartedDelegate, onStoppedDelegate);
        this.step = step;
        this.text = text;
        usePercentLabel = usePercentLabel_;
        progressBar.Minimum = min;
        progressBar.Maximum = max;
        // Resetting to the minimum makes the first percent reading 0.
        progressBar.Value = min;
        CurrentPercentValue = 0.0;
        isTerminated = false;
      }
    }
    /// <summary>
    /// Do tick
    /// </summary>
    /// <returns>true if something changed, otherwise false.</returns>
    public bool tick()
    {
      lock (this)
      {
        if (isTerminated)
          throw new InvalidOperationException("Progress bar was terminated");
        // The comparison is strict, so a step landing exactly on the maximum takes the finishing
        // branch. Example: min 0, max 10, step 5: the first tick gives 5 and true; the second
        // computes 10, which is not below 10, so it sets 10 and returns false.
        if (progressBar.Value + step < progressBar.Maximum)
        {
          progressBar.Value += step;
          percentLabel.Content = evaluatePercent_();
          label.Content = evaluateMessage_();
          updateCurrentPercentValue();
          return true;
        }
        else
        {
          // Clamps to the maximum so the last step never overshoots.
          progressBar.Value = progressBar.Maximum;
          percentLabel.Content = evaluatePercent_();
          label.Content = evaluateMessage_();
          updateCurrentPercentValue();
          
          // Handlers are detached right after this call, so later ticks that reach this branch
          // raise nothing.
          if (OnStopped != null)
            OnStopped(this);
          cleanEvents_();
          return false;
        }
      }
    }
    #endregion
    private void updateCurrentPercentValue()
    {
      // Example: min 10, max 30, value 15 gives 25 percent and a value of 0.25.
      CurrentPercentValue = calcPercent_() / 100.0;
    }
    private void subscribeEvents_(ProgressBarOwnerStarted onStartedDelegate, ProgressBarOwnerStopped onStoppedDelegate)
    {
      // A null delegate is skipped, so either handler may be omitted.
      if (onStartedDelegate != null)
        OnStarted += onStartedDelegate;
      if (onStoppedDelegate != null)
        OnStopped += onStoppedDelegate;
    }

    private string evaluatePercent_()
    {
      // Casting to int truncates, so 99.9 percent shows as 99%.
      return string.Format("{0}%", (int)calcPercent_());
    }

    private double calcPercent_()
    {
      return (progressBar.Value - progressBar.Minimum) * 100.0 / (progressBar.Maximum - progressBar.Minimum);
    }

    private string evaluateMessage_()
    {
      if (usePercentLabel)
        return string.Format("{0}% {1}", (int)(calcPercent_()), text);
      // Shows the progress from the minimum against the width of the range, both truncated to
      // integers.
      return string.Format("{0}/{1} {2}", (int)(progressBar.Value - progressBar.Minimum), (int)progressBar.Maximum - (int)progressBar.Minimum, text);
    }

    private void cleanEvents_()
    {
      // Monitor locks are reentrant, so calling this from the locked public methods does not
      // block.
      lock (this)
      {
        OnStopped = null;
        OnStarted = null;
      }
    }
    private event ProgressBarOwnerStarted OnStarted;
    private event ProgressBarOwnerStopped OnStopped;
  }
}
