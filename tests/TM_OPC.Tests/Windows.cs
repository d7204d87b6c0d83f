using System;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;
using Xunit;

// The tests share the plug-in's static state (client, configuration, licence) and one display.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TM_OPC.Tests
{
    internal static class Windows
    {
        /// <summary>
        /// Runs start, which blocks in the window's message loop; once a window of type T is idle,
        /// acts on it, closes it and rethrows what the act threw.
        /// </summary>
        public static void Run<T>(Action start, Action<T> act) where T : Form
        {
            Exception failure = null;
            EventHandler onIdle = null;
            onIdle = delegate
            {
                T form = Application.OpenForms.OfType<T>().FirstOrDefault();
                if (form == null) return;
                Application.Idle -= onIdle;
                try { act(form); }
                catch (Exception e) { failure = e; }
                form.Close();
            };
            Application.Idle += onIdle;
            start();
            if (failure != null) ExceptionDispatchInfo.Capture(failure).Throw();
        }

        public static TreeView Tree(Form form, string name)
        {
            return (TreeView)form.Controls[name];
        }

        public static TreeNode Expand(TreeNode node)
        {
            node.Expand();
            return node;
        }

        public static TreeNode Child(TreeNode node, string text)
        {
            return node.Nodes.Cast<TreeNode>().Single(n => n.Text == text);
        }

        public static string[] Texts(TreeNode node)
        {
            return node.Nodes.Cast<TreeNode>().Select(n => n.Text).ToArray();
        }
    }
}
