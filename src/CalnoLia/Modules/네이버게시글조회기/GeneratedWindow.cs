/*
 * Runs a window that takes blog IDs one per line, looks up each one's post count over HTTP on a
 * background task, and fills a results list and a timestamped log. ApplyHostContext must run first
 * to build the launch client; until it does, EnsureModuleCanStartAsync lets every start through.
 * Before each run the launch state may require registering and opening an ad, then a start is
 * claimed, and the state is refreshed afterwards to update the ad button. A window hook snaps the
 * window's edges to the screen working area, and the custom title bar drags the window.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using App.Strings;
using Newtonsoft.Json.Linq;
using CalnoLia.Abstractions;

namespace CalnoLia.Modules.네이버게시글조회기;

public partial class GeneratedWindow : Window
{
    /// <summary>
    /// Background for the ad button while an ad click is required; otherwise it is cleared back to
    /// the style default.
    /// </summary>
    private static readonly SolidColorBrush AdBarBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#F1F1F1"));
    private bool _isBusy;
    private ModuleLaunchClient? _launchClient;
    /// <summary>
    /// Initial state, replaced on each RefreshLaunchStateAsync; both UpdateAdHeaderState and
    /// EnsureModuleCanStartAsync read it.
    /// </summary>
    private ModuleLaunchState _launchState = new ModuleLaunchState(true, 3, 0, false);
    /// <summary>
    /// Created fresh for each run, and BtnStop cancels the latest one. The loop checks it only
    /// between IDs, so a request already in flight finishes first.
    /// </summary>
    private CancellationTokenSource? _cts;
    private const int WM_WINDOWPOSCHANGING = 0x0046;

    public GeneratedWindow()
    {
        InitializeComponent();
        SourceInitialized += (_, _) =>
        {
            // The hook needs the native handle, which exists only once SourceInitialized fires,
            // not yet in the constructor.
            HwndSource.FromHwnd(new WindowInteropHelper(this).Handle)?.AddHook(WndProc);
        };
    }

    /// <summary>
    /// Returns zero and leaves handled false, so every message still gets default processing; only
    /// the position data is edited in place.
    /// </summary>
    private nint WndProc(nint hwnd, int msg, nint wParam, nint lParam, ref bool handled)
    {
        if (msg == WM_WINDOWPOSCHANGING)
        {
            var pos = Marshal.PtrToStructure<WindowPos>(lParam);
            var wa = System.Windows.Forms.Screen.FromHandle(pos.hwnd).WorkingArea;
            const int threshold = 30;

            // Example with threshold 30: a window dragged to x = 25 on a work area starting at 0
            // moves to x = 0. A 400-wide window at x = 1500 on a 1920-wide area has its right edge
            // at 1900, within 20 of the edge, so it moves to 1520. Later checks override earlier
            // ones.
            if (Math.Abs(pos.x - wa.Left) <= threshold) pos.x = wa.Left;
            if (Math.Abs(pos.y - wa.Top) <= threshold) pos.y = wa.Top;
            if (Math.Abs(pos.x + pos.cx - wa.Right) <= threshold) pos.x = wa.Right - pos.cx;
            if (Math.Abs(pos.y + pos.cy - wa.Bottom) <= threshold) pos.y = wa.Bottom - pos.cy;

            // Writing the struct back into lParam is what makes the system use the adjusted
            // position.
            Marshal.StructureToPtr(pos, lParam, false);
        }
        return nint.Zero;
    }

    /// <summary>
    /// A blank displayName keeps the title from the markup. The launch refresh is started without
    /// being awaited, so the window can appear before the policy arrives.
    /// </summary>
    public void ApplyHostContext(string displayName, string? iconDataUrl, string apiBaseUrl, string hwid, string moduleId)
    {
        if (!string.IsNullOrWhiteSpace(displayName))
        {
            Title = displayName;
            titleText.Text = displayName;
        }

        ApplyExternalIcon(iconDataUrl);
        _launchClient = new ModuleLaunchClient(apiBaseUrl, moduleId, hwid);
        _ = RefreshLaunchStateAsync();
    }

    private async Task RefreshLaunchStateAsync()
    {
        if (_launchClient is null)
        {
            return;
        }

        try
        {
            _launchState = await _launchClient.GetLaunchStateAsync();
        }
        catch
        {
            _launchState = new ModuleLaunchState(false, 0, 0, false, "모듈 정책 조회 실패");
        }

        // Invoke keeps the button update on the UI thread, whatever thread the await resumes on.
        Dispatcher.Invoke(UpdateAdHeaderState);
    }

    /// <summary>
    /// Returns true to allow a run, and always does so without a launch client. When an ad is
    /// required, it takes the first ad, registers the click, opens the ad's URL in the default
    /// browser, then claims the start. Any refusal shows the server message, refreshes the state
    /// and returns false. Exceptions from the client calls reach the caller.
    /// </summary>
    private async Task<bool> EnsureModuleCanStartAsync()
    {
        if (_launchClient is null)
        {
            return true;
        }

        if (_launchState.RequiresAdClick)
        {
            var ads = await _launchClient.GetAdsAsync();
            var ad = ads.FirstOrDefault();
            if (ad is null)
            {
                MessageBox.Show("충전할 광고가 없습니다. 관리자에게 문의하세요.", Title);
                return false;
            }

            // The click is registered before the browser opens, so a refused registration never
            // opens the link.
            var clickResult = await _launchClient.RegisterAdClickAsync(ad.OfferCode);
            if (!clickResult.Status)
            {
                MessageBox.Show(clickResult.Message, Title);
                await RefreshLaunchStateAsync();
                return false;
            }

            Process.Start(new ProcessStartInfo(ad.ClickUrl) { UseShellExecute = true });
        }

        var startResult = await _launchClient.ClaimStartAsync();
        if (!startResult.Status)
        {
            MessageBox.Show(startResult.Message, Title);
            await RefreshLaunchStateAsync();
            return false;
        }

        // Refreshing after a successful claim updates the ad button for the next run.
        await RefreshLaunchStateAsync();
        return true;
    }

    private async void BtnStart_Click(object sender, RoutedEventArgs e)
    {
        if (_isBusy) { MessageBox.Show("작업이 진행 중입니다.", Title); return; }

        // Splitting on both CR and LF with RemoveEmptyEntries handles either line ending.
        // Whitespace-only lines survive this split and are skipped inside the loop after Trim.
        var blogs = blogIdInput.Text
            .Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);

        if (blogs.Length == 0) { MessageBox.Show("네이버 블로그 ID를 입력해 주세요.", Title); return; }
        // _isBusy is set before the credit is claimed, so a second click during this await meets the
        // busy message instead of claiming a second start; a refused or failed gate clears it.
        _isBusy = true;
        try
        {
            if (!await EnsureModuleCanStartAsync()) { _isBusy = false; return; }
        }
        catch
        {
            // The flag is cleared before rethrowing so that a failing gate does not leave every
            // later click blocked by the busy message.
            _isBusy = false;
            throw;
        }

        // The ad button stays disabled for the whole run and is re-enabled after the loop.
        adButton.IsEnabled = false;
        _cts = new CancellationTokenSource();
        resultsList.Items.Clear();
        AppendLog("시작...");

        var token = _cts.Token;
        // Runs the blocking HTTP calls off the UI thread; AppendLog and AddResult marshal back
        // through Dispatcher.Invoke.
        await Task.Run(() =>
        {
            foreach (var rawId in blogs)
            {
                // Cancellation is checked once per ID, so Stop takes effect after the current
                // lookup and its pause.
                if (token.IsCancellationRequested) break;
                var id = rawId.Trim();
                if (string.IsNullOrEmpty(id)) continue;

                // A failure for one ID is logged and listed as a failed row, and the loop moves on
                // to the next ID.
                try
                {
                    var count = FetchPostCount(id);
                    AppendLog($"{id}: {count}");
                    AddResult(id, count);
                }
                catch (Exception ex)
                {
                    AppendLog($"{id}: 오류 - {ex.Message}");
                    AddResult(id, "조회 실패");
                }

                // Half-second pause between requests, also applied after the last ID.
                Thread.Sleep(500);
            }
        });

        // Reached on both completion and cancellation, because the loop just breaks and nothing
        // throws on cancel.
        AppendLog("종료");
        _isBusy = false;
        adButton.IsEnabled = true;
        await RefreshLaunchStateAsync();
    }

    /// <summary>
    /// Callable from any thread. Selecting and scrolling to the newest entry keeps the log pinned
    /// to the bottom.
    /// </summary>
    private void AppendLog(string message)
    {
        Dispatcher.Invoke(() =>
        {
            logList.Items.Add($"[{DateTime.Now:HH:mm:ss}] {message}");
            logList.SelectedIndex = logList.Items.Count - 1;
            logList.ScrollIntoView(logList.SelectedItem);
        });
    }

    private void AddResult(string blogId, string postCount)
    {
        Dispatcher.Invoke(() => { resultsList.Items.Add(new BlogResultItem { BlogId = blogId, PostCount = postCount }); });
    }

    /// <summary>
    /// Sends a synchronous GET to the mobile blog post-list endpoint for one item of page one, with
    /// browser-like headers and a Referer built from the ID. On resultCode "S" it returns a field
    /// named by StringTable, or "0" if that field is absent; any other code gives "0건". Network or
    /// JSON errors throw to the loop's catch.
    /// </summary>
    private static string FetchPostCount(string blogId)
    {
        var url = "https://m.blog.naver.com/api/blogs/" + blogId +
            "/post-list?categoryNo=0&itemCount=1&page=1&userId=";

        var req = (HttpWebRequest)WebRequest.Create(url);
        req.Method = "GET";
        req.UserAgent = "Mozilla/5.0 (Windows NT 10.0) AppleWebKit/537.36";
        req.Accept = "application/json";
        req.Headers.Add("x-requested-with", "XMLHttpRequest");
        req.Referer = "https://m.blog.naver.com/PostList.naver?blogId=" + blogId;

        using var res = req.GetResponse();
        using var sr = new StreamReader(res.GetResponseStream(), Encoding.UTF8);
        var json = JObject.Parse(sr.ReadToEnd());

        if (json["resultCode"]?.ToString() == "S")
            return json[StringTable.DecodedText10()]?.ToString() ?? "0";

        return "0건";
    }

    private void BtnSave_Click(object sender, RoutedEventArgs e)
    {
        // An empty list saves nothing; otherwise the file goes to the application base directory,
        // named from the current time as yyyyMMdd_HHmmss.
        if (resultsList.Items.Count == 0)
        {
            MessageBox.Show("저장할 데이터가 없습니다.", Title);
            return;
        }

        var fileName = DateTime.Now.ToString("yyyyMMdd_HHmmss") + ".txt";
        var savePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, fileName);

        try
        {
            var sb = new StringBuilder();
            sb.AppendLine("Blog Id | Post Count");
            // The cast to BlogResultItem holds because AddResult is the only code shown that adds
            // to this list.
            foreach (BlogResultItem item in resultsList.Items)
            {
                // The separator between ID and count comes from StringTable.
                sb.AppendLine($"{item.BlogId}{StringTable.DecodedText17()}{item.PostCount}");
            }

            File.WriteAllText(savePath, sb.ToString(), Encoding.UTF8);
            AppendLog($"저장 완료: {fileName}");
            MessageBox.Show($"저장 완료:\n{savePath}", Title);
        }
        catch (Exception ex)
        {
            AppendLog($"저장 오류: {ex.Message}");
            MessageBox.Show($"저장 오류: {ex.Message}", Title);
        }
    }

    /// <summary>
    /// Only signals the token, and the running loop stops after its current ID. Before any run has
    /// started it does nothing.
    /// </summary>
    private void BtnStop_Click(object sender, RoutedEventArgs e)
    {
        if (_cts is not null)
        {
            _cts.Cancel();
            AppendLog("중지 요청");
        }
    }

    /// <summary>
    /// A click that starts inside a button, text box, list, combo box or scroll bar is left to that
    /// control; a click anywhere else on the title bar starts a window drag.
    /// </summary>
    private void TitleBar_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        if (IsInteractiveControl(e.OriginalSource as DependencyObject))
        {
            return;
        }

        DragTitleBar(e);
    }

    /// <summary>
    /// Runs the same check as the preview handler, for events that reach the bubbling stage.
    /// </summary>
    private void TitleBar_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        if (IsInteractiveControl(e.OriginalSource as DependencyObject))
        {
            return;
        }
        DragTitleBar(e);
    }

    private void BtnMinimize_Click(object sender, RoutedEventArgs e) => WindowState = WindowState.Minimized;
    private void BtnClose_Click(object sender, RoutedEventArgs e) => Close();

    private void DragTitleBar(MouseButtonEventArgs e)
    {
        if (e.LeftButton != MouseButtonState.Pressed)
        {
            return;
        }

        // Marking the event handled keeps other handlers from acting on the press that started the
        // drag.
        e.Handled = true;

        // DragMove throws InvalidOperationException if the left button is no longer down when it
        // runs, and that case is ignored.
        try
        {
            DragMove();
        }
        catch (InvalidOperationException)
        {
        }
    }

    /// <summary>
    /// Walks up the visual tree from the clicked element, so a click on any part inside a listed
    /// control type counts. A null source returns false.
    /// </summary>
    private static bool IsInteractiveControl(DependencyObject? source)
    {
        for (var current = source; current is not null; current = VisualTreeHelper.GetParent(current))
        {
            if (current is ButtonBase || current is TextBoxBase || current is PasswordBox || current is ComboBox || current is Selector || current is ScrollBar)
            {
                return true;
            }
        }

        return false;
    }

    private void ApplyExternalIcon(string? iconDataUrl)
    {
        // A blank or undecodable URL leaves the placeholder text visible and the icon hidden.
        if (string.IsNullOrWhiteSpace(iconDataUrl) || !TryCreateBitmap(iconDataUrl, out var bitmap))
        {
            return;
        }

        iconImage.Source = bitmap;
        iconImage.Visibility = Visibility.Visible;
        placeholderText.Visibility = Visibility.Collapsed;
    }

    /// <summary>
    /// Decodes only the base64 after the first comma of a data URL and ignores the media-type
    /// prefix. Any decode or image error returns false, leaving bitmap as an empty, uninitialised
    /// instance.
    /// </summary>
    private static bool TryCreateBitmap(string dataUrl, out BitmapImage bitmap)
    {
        bitmap = new BitmapImage();

        try
        {
            var commaIndex = dataUrl.IndexOf(',');
            if (commaIndex < 0)
            {
                return false;
            }

            var base64 = dataUrl[(commaIndex + 1)..];
            var bytes = Convert.FromBase64String(base64);
            using var stream = new MemoryStream(bytes);

            bitmap.BeginInit();
            // OnLoad reads the whole image during EndInit, so the stream can be disposed when the
            // using ends. Freeze makes the bitmap read-only and usable from any thread.
            bitmap.CacheOption = BitmapCacheOption.OnLoad;
            bitmap.StreamSource = stream;
            bitmap.EndInit();
            bitmap.Freeze();
            return true;
        }
        catch
        {
            return false;
        }
    }

    private void UpdateAdHeaderState()
    {
        // The button text for both states comes from StringTable, and ClearValue hands the
        // background back to whatever the style supplies.
        if (_launchState.RequiresAdClick)
        {
            adButton.Content = StringTable.DecodedText25();
            adButton.Background = AdBarBrush;
        }
        else
        {
            adButton.Content = StringTable.DecodedText26();
            adButton.ClearValue(BackgroundProperty);
        }
    }

    /// <summary>
    /// Mirrors the Win32 WINDOWPOS layout field by field and in order, so PtrToStructure and
    /// StructureToPtr map onto the message data; reordering or retyping a field would corrupt it.
    /// </summary>
    private struct WindowPos
    {
        public nint hwnd;
        public nint hwndInsertAfter;
        public int x;
        public int y;
        public int cx;
        public int cy;
        public int flags;
    }
}
