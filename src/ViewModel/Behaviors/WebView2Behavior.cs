/*
 * Attached property that lets a bindable URI string drive navigation of a WebView2 control. Each
 * new string value first waits for the WebView2 core to be created and then navigates to that URI.
 */
using Microsoft.Web.WebView2.Wpf;
using System;
using System.Windows;

namespace WeldaTix.ViewModel.Behaviors
{
    public static class WebView2Behavior
    {
        public static readonly DependencyProperty BindableSourceProperty =
            DependencyProperty.RegisterAttached(
                "BindableSource",
                typeof(string), // ← simple chaîne d’URI
                typeof(WebView2Behavior),
                new PropertyMetadata(null, OnBindableSourceChanged));

        public static void SetBindableSource(UIElement element, string value)
            => element.SetValue(BindableSourceProperty, value);

        public static string GetBindableSource(UIElement element)
            => (string)element.GetValue(BindableSourceProperty);

        private static async void OnBindableSourceChanged(
            DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Null values and elements other than WebView2 are ignored, so clearing the binding
            // leaves the current page shown. Being async void, errors from initialization or
            // Navigate reach no caller.
            if (d is WebView2 webView && e.NewValue is string uri)
            {
                await webView.EnsureCoreWebView2Async();   // crée le core
                webView.CoreWebView2.Navigate(uri);
            }
        }
    }
}
