using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Velrovo.IXNERO.ChatBase.UI.Abstractions.ViewModels;

namespace Velrovo.IXNERO.ChatBase.UI.Screens.Controls;

/// <summary>
/// A ListView that keeps the newest message in view, loads older messages at the top and reports
/// the topmost visible time group.
/// </summary>
public class ChatHistoryView : ListView
{
    public static readonly DependencyProperty ViewModelProperty = DependencyProperty.Register(
        nameof(ViewModel), typeof(IChatHistoryViewModel), typeof(ChatHistoryView), new PropertyMetadata(null)
    );

    public IChatHistoryViewModel ViewModel
    {
        get => (IChatHistoryViewModel) GetValue(ViewModelProperty);
        set => SetValue(ViewModelProperty, value);
    }

    public ScrollViewer ScrollingHost { get; private set; }

    public ItemsControl ItemsControl { get; private set; }

    public ChatHistoryView()
    {
        // Reuses the stock ListView style; the template must still contain parts named
        // ScrollViewer and ItemsControl.
        DefaultStyleKey = typeof(ListView);
        Loaded += ChatHistoryView_Loaded;
    }

    private void ChatHistoryView_Loaded(object sender, RoutedEventArgs e)
    {
        ScrollToBottom();
    }


    public void ScrollToBottom()
    {
        ScrollingHost?.ScrollToVerticalOffset(ScrollingHost.ScrollableHeight);
    }

    private bool _hasScrolled;
    
    /// <summary>
    /// ViewModel must be set before the template is applied, and the template must provide the
    /// ScrollViewer part; otherwise this throws.
    /// </summary>
    public override void OnApplyTemplate()
    {
        ViewModel.ScrollToBottom = ScrollToBottom;
        ViewModel.IsBottomReached = () => IsBottomReached;
        ViewModel.ScrollToLatestMessageView = ScrollToLatestMessageView;
        ScrollingHost = GetTemplateChild("ScrollViewer") as ScrollViewer;
        ItemsControl = GetTemplateChild("ItemsControl") as ItemsControl;
        SizeChanged += OnSizeChanged;
        ScrollingHost.ScrollChanged += ScrollingHost_ScrollChanged;

        base.OnApplyTemplate();
    }
    
    /// <summary>
    /// Scrolls to a specific message view directly
    /// </summary>
    /// <param name="index">The message index to scroll to</param>
    private void ScrollToLatestMessageView(int index)
    {
        // Safety check
        if (ScrollingHost == null || ItemsControl == null || index < 0 || index >= ItemsControl.Items.Count)
            return;

        // If it's the last item, just scroll to the bottom
        if (index == ItemsControl.Items.Count - 1)
        {
            // For the last item, scrolling to the bottom avoids relying on estimated heights.
            ScrollingHost.ScrollToBottom();
            return;
        }

        // If virtualization is disabled, we can directly calculate the offset
        if (!VirtualizingPanel.GetIsVirtualizing(ItemsControl))
        {
            // Calculate offset based on content
            double offset = CalculateOffsetToIndex(index);
            ScrollingHost.ScrollToVerticalOffset(offset);
        }
        else
        {
            ScrollToItemWithVirtualization(index);
        }
    }

    /// <summary>
    /// Calculates the scroll offset to a specific index
    /// </summary>
    /// <param name="targetIndex">The target message index</param>
    /// <returns>The scroll offset value</returns>
    private double CalculateOffsetToIndex(int targetIndex)
    {
        // A null ItemsControl gives null here, not zero, so this check does not return early in
        // that case.
        if (ItemsControl?.Items.Count == 0)
            return 0;

        // Force layout update
        ItemsControl.UpdateLayout();

        double offset = 0;

        // Loop through items until reaching target index
        for (int i = 0; i < targetIndex; i++)
        {
            var container = ItemsControl.ItemContainerGenerator.ContainerFromIndex(i) as FrameworkElement;
            if (container != null && container.IsLoaded)
            {
                offset += container.ActualHeight;
            }
            else
            {
                // Estimate height if item not available
                offset += 50; // Default fallback height
            }
        }

        return offset;
    }

    /// <summary>
    /// Handles scrolling to item with virtualization
    /// </summary>
    private void ScrollToItemWithVirtualization(int index)
    {
        // Safety checks
        if (ItemsControl?.Items.Count == 0)
            return;

        // First try to estimate and jump to approximate position
        double itemEstimatedHeight = 50; // Estimated item height
        // Example: index 40 gives 40 * 50 = 2000 px. The jump is only meant to make the panel
        // create the target's container.
        double estimatedOffset = index * itemEstimatedHeight;

        // Scroll to estimated position first (ensure item will be generated)
        ScrollingHost.ScrollToVerticalOffset(estimatedOffset);

        // Force layout update
        ItemsControl.UpdateLayout();

        // After approximate positioning, check if target item is now generated
        var container = ItemsControl.ItemContainerGenerator.ContainerFromIndex(index) as FrameworkElement;
        if (container != null)
        {
            // Item is generated, use BringIntoView for precise positioning
            container.BringIntoView();
        }
        else
        {
            // Item still not generated, try alternative rough scrolling approach
            RoughScrollAndRetry(index);
        }
    }

    /// <summary>
    /// Rough scrolling approach for when ScrollToItemWithVirtualization fails
    /// </summary>
    private void RoughScrollAndRetry(int index)
    {
        // One half-viewport step toward the estimated position, then a single retry; if the
        // container is still missing, the view stays where it is.
        double viewportHeight = ScrollingHost.ViewportHeight;
        double currentOffset = ScrollingHost.VerticalOffset;

        // Determine if target is above or below current position
        double estimatedTargetPosition = index * 50; // Rough estimation
        bool isTargetAbove = estimatedTargetPosition < currentOffset;

        // Perform rough jump based on direction
        double jumpDistance = viewportHeight / 2; // Jump half viewport height

        if (isTargetAbove)
        {
            // Scroll up
            double newOffset = Math.Max(0, currentOffset - jumpDistance);
            ScrollingHost.ScrollToVerticalOffset(newOffset);
        }
        else
        {
            // Scroll down
            double newOffset = currentOffset + jumpDistance;
            ScrollingHost.ScrollToVerticalOffset(newOffset);
        }

        // Force layout update again
        ItemsControl.UpdateLayout();

        // Try again after rough scrolling to see if target item is now available
        var container = ItemsControl.ItemContainerGenerator.ContainerFromIndex(index) as FrameworkElement;
        if (container != null)
        {
            // Target item found after rough scroll
            container.BringIntoView();
        }
        // If still not found, accept current position
    }

    /// <summary>.
    /// When the list is scrolled or resized, let the view model know
    /// </summary>
    private void ScrollingHost_ScrollChanged(object sender, ScrollChangedEventArgs e)
    {
        ViewChanging();
    }

    /// <summary>
    /// This guards against repeated loads while the offset sits at 0 during a load.
    /// </summary>
    private bool _isLoadingPreviousMessages;
    private double _lastOffset;
    
    private void OnSizeChanged(object sender, SizeChangedEventArgs e)
    {
        ViewChanging();
    }
   
    private void ViewChanging()
    {
        var verticalOffset = ScrollingHost.VerticalOffset;

        // The initial zero-offset events before any scroll are ignored, so opening the view does
        // not trigger a load of history.
        if (verticalOffset == 0 && !_hasScrolled)
            return;

        _hasScrolled = true;

        if (IsBottomReached)
            ViewModel.OnBottomReached();
        
        // Older messages load only at the very top, with messages present and no load already
        // running.
        if (verticalOffset == 0 && ViewModel.ChatMessages.Count > 0 && _lastOffset == 0 && !_isLoadingPreviousMessages)
        {
            _isLoadingPreviousMessages = true;
            _lastOffset = ActualHeight;
            var messageCountBefore = ViewModel.ChatMessages.Count;
            ViewModel.LoadPreviousMessages();
            var loadedMessageCount = ViewModel.ChatMessages.Count - messageCountBefore;
            if (loadedMessageCount == 0)
            {
                _lastOffset = 0;
                // The flag clears 222 ms later on a worker thread, which throttles further load
                // attempts even when nothing new was loaded.
                System.Threading.Tasks.Task.Delay(222).ContinueWith(_ => _isLoadingPreviousMessages = false);
                return;
            }
            var averageHeightPerContainer = GetAverageItemHeight();

            // Keeps the reader's place by shifting down past the inserted items. Example: 20 new
            // items at 60 px each moves the offset from 0 to 1200.
            var previousOffset = verticalOffset + loadedMessageCount * averageHeightPerContainer;
        
            ScrollingHost.ScrollToVerticalOffset(previousOffset);
            _lastOffset = 0;
            System.Threading.Tasks.Task.Delay(222).ContinueWith(_ => _isLoadingPreviousMessages = false);
        }

        // Container queries can throw while items are still being generated, so errors are ignored
        // and the previous time string stays.
        try
        {
            // Update GroupTimeString based on current top visible index
            var topIndex = GetTopmostVisibleIndex();
            string topTimeString = null;
            if (topIndex >= 0 && topIndex < ItemsControl.Items.Count)
            {
                var item = ItemsControl.Items[topIndex] as IMessageBubbleDataContext;
                if (item != null)
                {
                    topTimeString = item.GroupTimeString;
                }
            }

            // Update ViewModel property so UI can calculate indentation
            ViewModel.TopVisibleGroupTimeString = topTimeString;
        }
        catch
        {
            // Swallow errors from visible index queries during lazy generation
        }
    }
    
    /// <summary>
    /// Takes the first available container as a sample, not a true average, and falls back to 50
    /// px.
    /// </summary>
    private double GetAverageItemHeight()
    {
        if (ItemsControl?.Items.Count > 0)
        {
            ItemsControl.UpdateLayout();
            // Try to get height of first generated item
            var firstContainer = ItemsControl.ItemContainerGenerator.ContainerFromIndex(0) as FrameworkElement;
            if (firstContainer != null)
            {
                return firstContainer.ActualHeight;
            }
            // If first item not available, try to find any generated item
            if (ItemsControl.ItemContainerGenerator.Status == System.Windows.Controls.Primitives.GeneratorStatus.ContainersGenerated)
            {
                for (int i = 0; i < ItemsControl.Items.Count; i++)
                {
                    var container = ItemsControl.ItemContainerGenerator.ContainerFromIndex(i) as FrameworkElement;
                    if (container != null)
                    {
                        return container.ActualHeight;
                    }
                }
            }
        }
        // Default fallback height
        return 50;
    }
    
    /// <summary>
    /// Gets the index of the topmost visible message in the viewport
    /// </summary>
    /// <returns>The index of topmost visible message, or -1 if none visible</returns>
    public int GetTopmostVisibleIndex()
    {
        // Safety checks
        if (ScrollingHost == null || ItemsControl == null || ItemsControl.Items.Count == 0)
            return -1;

        // Force layout update
        ItemsControl.UpdateLayout();
    
        double viewportTop = 0;
        double viewportBottom = ScrollingHost.ViewportHeight;

        int topmostIndex = -1;
        double minTopPosition = double.MaxValue;

        // Estimate visible range to avoid scanning all items
        int firstApproxIndex = Math.Max(0, (int)(ScrollingHost.VerticalOffset / Math.Max(1.0, GetAverageItemHeight())) - 2);
        int lastApproxIndex = Math.Min(ItemsControl.Items.Count - 1, firstApproxIndex + (int)(viewportBottom / Math.Max(1.0, GetAverageItemHeight())) + 6);

        for (int i = firstApproxIndex; i <= lastApproxIndex; i++)
        {
            // Get container for current index
            var container = ItemsControl.ItemContainerGenerator.ContainerFromIndex(i) as FrameworkElement;

            // Skip unloaded items (might not be generated yet)
            if (container == null)
                continue;

            GeneralTransform transform;
            try
            {
                // Calculate item's position relative to ScrollViewer
                transform = container.TransformToAncestor(ScrollingHost);
            }
            catch
            {
                // Skip items that fail transformation
                continue;
            }

            // Bounds are measured in ScrollViewer coordinates, so the viewport runs from 0 to
            // ViewportHeight.
            var bounds = transform.TransformBounds(new Rect(new Point(0, 0), container.RenderSize));

            // Check if item intersects with current viewport
            if (!(bounds.Bottom <= viewportTop || bounds.Top >= viewportBottom))
            {
                // Record topmost visible item (smallest Y coordinate)
                if (bounds.Top < minTopPosition)
                {
                    minTopPosition = bounds.Top;
                    topmostIndex = i;
                }
            }
        }

        // If still not found, perform full scan as fallback
        if (topmostIndex == -1)
        {
            for (int i = 0; i < ItemsControl.Items.Count; i++)
            {
                var container = ItemsControl.ItemContainerGenerator.ContainerFromIndex(i) as FrameworkElement;
                if (container == null)
                    continue;

                GeneralTransform transform;
                try
                {
                    transform = container.TransformToAncestor(ScrollingHost);
                }
                catch { continue; }

                var bounds = transform.TransformBounds(new Rect(new Point(0, 0), container.RenderSize));
                if (!(bounds.Bottom <= viewportTop || bounds.Top >= viewportBottom))
                {
                    if (bounds.Top < minTopPosition)
                    {
                        minTopPosition = bounds.Top;
                        topmostIndex = i;
                    }
                }
            }
        }

        // Final fallback
        if (topmostIndex == -1)
        {
            int approx = (int)(ScrollingHost.VerticalOffset / Math.Max(1.0, GetAverageItemHeight()));
            return Math.Max(0, Math.Min(ItemsControl.Items.Count - 1, approx));
        }

        return topmostIndex;
    }

    /// <summary>
    /// Gets whether scrolled to bottom
    /// </summary>
    public bool IsBottomReached
    {
        // Counts as the bottom when the top edge of the last item is inside the viewport. A
        // missing container, or an empty or unready view, is treated as the bottom.
        get
        {
            if (ScrollingHost != null && ItemsControl.Items.Count > 0)
            {
                var lastItem =
                    ItemsControl.ItemContainerGenerator.ContainerFromIndex(ItemsControl.Items.Count - 1) as
                        FrameworkElement;

                if (lastItem == null)
                    return true;

                var bounds = lastItem.TransformToAncestor(ScrollingHost)
                    .TransformBounds(new Rect(new Point(0, 0), lastItem.RenderSize));

                return bounds.Top < ScrollingHost.ViewportHeight;
            }

            return true;
        }
    }
}
