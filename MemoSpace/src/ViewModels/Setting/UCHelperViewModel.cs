/*
 * Drives the feedback form. The constructor prepares a QuestionModel with defaults, and the
 * frequency buttons and picture picker fill it in. The confirm command validates the model and
 * builds a zip that LogUploader uploads. The zip is assembled on a background task: first the log
 * folder, optionally with program data, is compressed, then the question text, a feedback UI log
 * and each attached picture are added as entries. The window closes and the success message shows
 * right away, without waiting for that task.
 */
using MemoSpace.Core;
using MemoSpace.Events;
using MemoSpace.Model;
using MemoSpace.Views.Setting;
using Prism.Commands;
using Prism.Events;
using Prism.Regions;
using Recreation.CommonLibrary;
using Recreation.CommonLibrary.SDK;
using Recreation.CustomControlLibrary.Control;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace MemoSpace.ViewModels.Setting
{
    class UCHelperViewModel : ViewModelBase
    {
        private const int DELAY = 2000;
        public QuestionModel question { set; get; }
        public DelegateCommand<Recreation.CustomControlLibrary.Control.CustomWindow> ConfirmCommand { private set; get; }
        public DelegateCommand<System.Windows.Controls.DockPanel> ChoosePic { private set; get; }
        public DelegateCommand<object> FreOptionCommand { private set; get; }

        public  UCHelperViewModel(IRegionManager _regionManager, IEventAggregator _eventAggregator)
        {
            ConfirmCommand = new DelegateCommand<Recreation.CustomControlLibrary.Control.CustomWindow>(UploadFeedback);
            ChoosePic = new DelegateCommand<System.Windows.Controls.DockPanel>(AddPic);
            FreOptionCommand = new DelegateCommand<object>(FrequencyChooseEvent);
            // Defaults: confirm enabled, no tip, logs shared, occurrence time set to now at minute
            // precision, and an empty attachment list that AddPic appends to.
            question = new QuestionModel();
            question.ConfirmEnable = true;
            question.ShowTip = false;
            question.IsShareLog = true;
            question.OccurTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm");
            question.AttachFiles = new System.Collections.Generic.List<string>();
        }

        /// <summary>
        /// Creates zipFile as the base archive that UploadFeedback later adds entries to. With log
        /// sharing on, program data is zipped into MemoSpaceData.zip inside the log folder, so it
        /// is included when the whole log folder is compressed; that intermediate file is then
        /// deleted. With sharing off, an empty directory named by appending "tmp" to the log root
        /// path is compressed instead, giving an archive with no logs. Failures are only logged, so
        /// the later entries and upload still run.
        /// </summary>
        private void CollectLocalLog(string zipFile)
        {
            try
            {
                string outputDir =CommonContext.CommonPathItem.LogRootPath;
                if (question.IsShareLog)
                {
                    ZIPHelper.CompressDirectory(CommonContext.CommonPathItem.ProgramDataPath, $"{outputDir}\\MemoSpaceData.zip");
                    ZIPHelper.CompressDirectory(outputDir, zipFile);
                    File.Delete($"{outputDir}\\MemoSpaceData.zip");
                }
                else
                {
                    outputDir = outputDir + "tmp";
                    Directory.CreateDirectory(outputDir);
                    ZIPHelper.CompressDirectory(outputDir, zipFile);
                    Directory.Delete(outputDir);
                }
               
            }
            catch(Exception ex)
            {
                SystemLogHelper.WriteErrorInfo("hivew log collect failed ; " + ex.Message);
            }
        }

        private void UploadFeedback(Recreation.CustomControlLibrary.Control.CustomWindow window)
        {
            if (question == null || window == null)
                return;

            // Validation also disables the confirm button; on success it stays disabled, so the
            // form cannot be submitted twice.
            if (!CheckQuestionModel())
            {
                return;
            }
            // One timestamp is captured here and used for the text header, the entry name and the
            // zip name, so all three match.
            DateTime dateTime = DateTime.Now;
            StringBuilder questionBuffer = new StringBuilder();
            questionBuffer.AppendLine("Date : ")
                          .AppendLine(dateTime.ToString("yyyy-MM-dd HH:mm:ss"))
                          .AppendLine();

            questionBuffer.AppendLine("Title : ")
                          .AppendLine(question.Title)
                          .AppendLine();

            questionBuffer.AppendLine("Cotnent : ")
                          .AppendLine(question.Content)
                          .AppendLine();

            Task.Run(async () =>
            {
                
                string fileName = dateTime.ToString("yyyyMMddHHmmss");
                
                string logPath = CommonContext.CommonPathItem.LogRootPath;
                // The zip is written to the parent directory of the log folder and named with the
                // app version and the yyyyMMddHHmmss timestamp.
                string zipFile = $@"{Directory.GetParent(logPath).FullName}\Feedback-pc_windows_{App.VersionNumber}_Question_{dateTime.ToString("yyyyMMddHHmmss")}_MemoSpace_{App.VersionNumber}.zip";
                CollectLocalLog(zipFile);

                ZIPHelper.CompressEntry(zipFile, $"Question{fileName}.log", Encoding.UTF8.GetBytes(questionBuffer.ToString()));
                ZIPHelper.CompressEntry(zipFile, $"pc_windows_FeedbackUILOG.log", Encoding.UTF8.GetBytes((await LogHelper.BuildFeedbackLogAsync(question))));
                
                // Attachments are read from the paths picked in AddPic and stored under their bare
                // file names.
                foreach (string file in  question.AttachFiles)
                {
                    ZIPHelper.CompressEntry(zipFile, Path.GetFileName(file), File.ReadAllBytes(file));
                }

                await Core.LogUploader.Instance().StartUploadAsync(zipFile);
            });

            // Runs immediately after the task is started, so the success box can appear before
            // zipping and upload have finished.
            window.Close();
            WpfMessageBox messageBox = new WpfMessageBox(Application.Current.Resources["HelperSuccessTip"]?.ToString());
            messageBox.ShowDialog();
        }

        private void AddPic(System.Windows.Controls.DockPanel panel)
        {
            if (panel == null)
                return;

            System.Windows.Forms.OpenFileDialog openFileDialog = new System.Windows.Forms.OpenFileDialog();
            openFileDialog.Filter = Application.Current.Resources["ImageFile"]?.ToString()+ "|*.jpg;*.png;*.jpeg;*.bmp;*.gif";
            if (openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                System.Windows.Controls.Image image = new System.Windows.Controls.Image();
                image.Source = new BitmapImage(new Uri(openFileDialog.FileName));
                image.Stretch = System.Windows.Media.Stretch.Fill;
                image.Width = 45;
                image.Height = 45;
                image.Margin = new Thickness(5, 0, 5, 0);
                image.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                // The new image is inserted before the last child, keeping that element at the
                // end. Starting from one child, the third picture brings the count to four, so the
                // check below drops the trailing element and the panel ends with three pictures.
                // The count check runs even when the dialog is cancelled.
                panel.Children.Insert(panel.Children.Count - 1, image);
                if (question != null)
                {
                    question.AttachFiles.Add(openFileDialog.FileName);
                }
            }
            if (panel.Children.Count>3)
            {
                panel.Children.RemoveAt(panel.Children.Count - 1);
            }
           
        }

        private bool CheckQuestionModel()
        {
            // Content, contact, occurrence time and a frequency above zero are required; Title is
            // not checked.
            question.ConfirmEnable = false;
            if (string.IsNullOrEmpty(question.Content)
                || question.Frequency <= 0
                || string.IsNullOrEmpty(question.Contact)
                || string.IsNullOrEmpty(question.OccurTime))
            {
                question.TipMessage = Application.Current.Resources["HelperNotEmptyTip"]?.ToString();
                question.ShowTip = true;
                question.ConfirmEnable = true;
                return false;
            }
            return true;
        }

        private void FrequencyChooseEvent(object option)
        {
            if (option != null && option is Button)
            {
                Button btn = (Button)option;
                if (btn.Parent is DockPanel)
                {
                    // All buttons in the same DockPanel are reset to the unselected look before
                    // the clicked one is highlighted, so only the clicked one appears selected.
                    foreach (Button button in ((DockPanel)btn.Parent).Children)
                    {
                        button.Background =new SolidColorBrush((Color)ColorConverter.ConvertFromString("#12000000"));
                        button.Foreground = Brushes.Black;
                    }
                   
                    btn.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF254FF7"));
                    btn.Foreground = Brushes.White;
                }
                // The frequency comes from the last character of the button's Name, e.g. a button
                // named Freq3 gives 3. A trailing 0 would fail the frequency check in
                // CheckQuestionModel.
                question.Frequency = Convert.ToInt32(btn.Name.Substring(btn.Name.Length - 1, 1));
            }
        }         
    }
}
