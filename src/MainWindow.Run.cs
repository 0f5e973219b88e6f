using Avalonia;
using Avalonia.Controls;
using Avalonia.Input.Platform;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Markup.Xaml;
using Avalonia.Media;

using Avalonia.Platform.Storage;
using Avalonia.Threading;
using ObdaZa.Core;
using ObdaZa.Views;
using System;
using System.Linq;

namespace ObdaZa;

public partial class MainWindow : Avalonia.Controls.Window
{
    private static readonly string[] States = { "idle", "run", "done", "partial", "failed", "stopped" };

    private void ShowPulse(string text)
    {
        // Decide whether to follow the log before the row appears, and only when it is hidden.
        // Showing the row shrinks the viewport, so a reader within 40 px of the end counts as
        // following.
        bool wasNearEnd = !PulseRow.IsVisible && LogScroll.Offset.Y + LogScroll.Viewport.Height >= LogScroll.Extent.Height - 40;
        var sep = App.Ink("LogMuted");
        var inlines = PulseText.Inlines ??= new Avalonia.Controls.Documents.InlineCollection();
        inlines.Clear();
        // The text is split on " | " into fields. A field of the form "value / limit" gets two
        // colours; any other field gets one colour.
        var parts = text.Split(" | ");
        inlines.Add(new Avalonia.Controls.Documents.Run(parts[0]) { Foreground = App.Ink("LogPlain") });
        for (int i = 1; i < parts.Length; i++)
        {
            inlines.Add(new Avalonia.Controls.Documents.Run(" · ") { Foreground = sep });
            var pair = parts[i].Split(" / ", 2);
            if (pair.Length == 2)
            {
                var value = pair[0];
                var limit = pair[1];
                inlines.Add(new Avalonia.Controls.Documents.Run(value) { Foreground = ReadableInJournal("ProgressInk", "LogGood") });
                inlines.Add(new Avalonia.Controls.Documents.Run(" / ") { Foreground = sep });
                inlines.Add(new Avalonia.Controls.Documents.Run(limit) { Foreground = App.Ink("BurnInk") });
            }
            else
            {
                inlines.Add(new Avalonia.Controls.Documents.Run(parts[i]) { Foreground = App.Ink("Accent") });
            }
        }
        // While the row is already visible, only its text is replaced and the reader's scroll
        // position is left alone.
        if (PulseRow.IsVisible)
        {
            return;
        }
        PulseRow.IsVisible = true;
        PulseDot.Classes.Set("live", true);
        if (wasNearEnd)
        {
            // Posted at Background priority so the scroll runs after layout has measured the newly
            // visible row; scrolling now would stop short of the end.
            Dispatcher.UIThread.Post(LogScroll.ScrollToEnd, DispatcherPriority.Background);
        }
    }

    private void HidePulse()
    {
        if (!PulseRow.IsVisible)
        {
            return;
        }
        PulseRow.IsVisible = false;
        PulseDot.Classes.Set("live", false);
        PulseText.Inlines?.Clear();
    }

    private void ShowProgress(double share)
    {
        // A share of zero or less means the progress is unknown and the bar animates. A positive
        // share fills the bar.
        bool determinate = share > 0;
        ProgressBar.IsIndeterminate = !determinate;
        if (determinate)
        {
            // Clamped to 2..100 so a started run never looks empty. For example, share 0.004 gives
            // a bar at 2 while the text reads "0%".
            ProgressBar.Value = Math.Max(2, Math.Min(100, share * 100));
        }
        CourseText.Text = determinate ? $"{Math.Round(share * 100)}%" : "";
    }

    private void ShowClock()
    {
        ClockText.Text = Clock(DateTime.Now - _started);
    }

    private static string Clock(TimeSpan span)
    {
        // Hours appear only from one hour on: 59:59 is followed by 1:00:00.
        return span.TotalHours >= 1 ? span.ToString("h\\:mm\\:ss") : span.ToString("mm\\:ss");
    }

    // Стоп просит остановиться сам: окно ждёт сигнал и точку остановки, а не выдёргивает скрипты
    private void StopRun(bool closing = false)
    {
        // A second request, or a request after exit, does nothing. This keeps one kill timer and
        // one journal entry.
        if (!_runner.Running || _stopAsked)
        {
            return;
        }
        _stopAsked = true;
        StopButton.IsEnabled = false;
        Journal.Add(Lang.T(closing
            ? "[окно] остановлено закрытием окна: операция останавливается сама"
            : "[окно] остановлено кнопкой СТОП: операция останавливается сама"));
        Say(Lang.F("{0}: останавливается…", _runName));
        string error = Door.AskToStop();
        // If the stop signal could not be written, the operation would never see it, so it is
        // killed at once instead of waiting.
        if (error != null && error.Length > 0)
        {
            HardStop(Lang.F("[окно] сигнал остановки не записан ({0}): операция завершена принудительно", error));
            return;
        }
        _killTimer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(StopWaitSeconds) };
        _killTimer.Tick += (_, _) => HardStop(Lang.F("[окно] операция не остановилась за {0} с: завершена принудительно", StopWaitSeconds));
        _killTimer.Start();
    }

    // Последнее средство: завершить операцию принудительно и записать причину
    private void HardStop(string why)
    {
        _killTimer?.Stop();
        // The timer can still tick after the process has exited; in that case nothing is killed or
        // logged.
        if (!_runner.Running)
        {
            return;
        }
        _killed = true;
        Journal.Add(why);
        // With no finish event, the operation's own cleanup may not have run, so the journal says
        // how to undo it by hand.
        if (_finish == null)
        {
            Journal.Add(Lang.T("[окно] исключение Defender могло остаться: его снимает «Обслуживание → Defender: убрать исключение»"));
        }
        _runner.Kill();
    }

    private void OnFinished(int code)
    {
        _clock.Stop();
        _killTimer?.Stop();
        ShowClock();
        string elapsed = Clock(DateTime.Now - _started);
        // Code -1 means the process never started, so there is no result to read.
        RunResult? result = code == -1 ? null : Door.ReadResult();
        if (code == -1)
        {
            _finish = null;
            // переходник не запустился: чужое событие этой попытки дальше только вводило бы в заблуждение
        }
        // The outcome comes from the finish event first, then the result file, then the exit code:
        // 130 or a kill means stopped, 2 means refused, 0 means done, and anything else means
        // failed.
        string outcome = !string.IsNullOrEmpty(_finish?.Outcome) ? _finish.Outcome
            : !string.IsNullOrEmpty(result?.Outcome) ? result.Outcome
            : (_killed || code == 130 ? "stopped" : code == -1 ? "nostart" : code == 2 ? "refused" : code == 0 ? "done" : "failed");
        int failed = _finish?.Failed ?? result?.Failed ?? 0;
        string headline = outcome switch
        {
            "done" => "готово",
            "partial" => Lang.F("готово не полностью - не вышло: {0}", failed),
            "stopped" => "остановлено",
            "refused" => "отказ до начала",
            "nostart" => "не запустилось",
            _ => "ошибка",
        };
        HidePulse();
        Journal.Add($"===== {_runName}: {Lang.T(headline)} · {elapsed}");
        string message = !string.IsNullOrEmpty(_finish?.Message) ? _finish.Message : result?.Message ?? "";
        if (message.Length > 0 && outcome == "failed")
        {
            Journal.Add(Lang.T("[окно] ") + message, LogTone.Bad);
        }
        else if (message.Length > 0 && outcome == "stopped")
        {
            Journal.Add(Lang.T("[окно] ") + message, LogTone.Warn);
        }
        ProgressBar.IsVisible = false;
        CourseText.Text = "";
        // "refused" and "nostart" have no state of their own and show as failed.
        SetState(outcome switch { "done" => "done", "partial" => "partial", "stopped" => "stopped", _ => "failed" });
        Say(outcome switch
        {
            "done" or "stopped" => _runName,
            "partial" => Lang.F("{0}: не вышло {1} - какие и почему, сказано в журнале", _runName, failed),
            "refused" => Lang.F("{0}: отказ до начала - причина в журнале", _runName),
            "nostart" => Lang.F("{0}: не запустилось - причина в журнале", _runName),
            _ => Lang.F("{0}: ошибка - подробности в журнале", _runName),
        });
        // This is set when the user confirmed closing during a run; the window closes only now,
        // after the operation has ended.
        if (_closeAfterRun)
        {
            Close();
        }
    }

    private void OnClosing(object? sender, WindowClosingEventArgs e)
    {
        // Only a user close is deferred. Other close reasons fall through and the window closes at
        // once.
        if (_clearing && e.CloseReason == WindowCloseReason.WindowClosing)
        {
            e.Cancel = true;
            _closeAfterClearing = true;
            Say("окно закроется, когда закончится очистка", false, true);
            return;
        }
        if (_runner.Running && e.CloseReason == WindowCloseReason.WindowClosing)
        {
            e.Cancel = true;
            if (!_closeAfterRun)
            {
                AskToClose();
            }
            return;
        }
        // For a forced close, the operation is asked to stop and the wait is bounded; it is not
        // killed.
        bool ended = true;
        if (_runner.Running)
        {
            // Не жёстко: операция просится остановиться сама
            Door.AskToStop();
            ended = _runner.WaitForExit(CloseWaitMilliseconds);
        }
        SaveWindow();
        // The session is kept if the operation outlived the wait, since it may still be using it.
        if (ended)
        {
            Paths.DropSession();
        }
    }

    private async void AskToClose()
    {
        // Stops a second dialog from opening while one is already shown.
        if (_closeAsking)
        {
            return;
        }
        _closeAsking = true;
        try
        {
            var pick = await Dialog.Ask(this, "Закрыть окно и остановить операцию?", new[]
            {
                Lang.F("Идёт «{0}».", _runName),
                "Операция остановится сама в ближайшей безопасной точке: готовые сборки останутся, исключение Defender будет снято.",
                "Окно закроется, когда операция остановится.",
            }, "ОСТАНОВИТЬ", Tone.Danger);
            // A null pick means the dialog was dismissed, so the run continues.
            if (pick == null)
            {
                return;
            }
            if (!_runner.Running)
            {
                // за время вопроса операция сама закончилась: спрашивать дальше нечего, окно закрывается пустым
                Close();
                return;
            }
            _closeAfterRun = true;
            StopRun(closing: true);
        }
        finally
        {
            _closeAsking = false;
        }
    }

    internal static string RecycleNote(string path) => FolderCleaner.HasBin(path) ? "Удалённое уйдёт в Корзину; о том, чего Корзина не вместит, Windows спросит отдельно." : "У этого диска нет Корзины: удалённое не вернуть.";
}
