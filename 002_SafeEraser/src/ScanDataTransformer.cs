/*
 * Converts records read from a device scan, both deleted and live data, into the app's model items
 * for display. Most methods take one device interface object and return a freshly built model
 * item, copying fields and turning timestamps into strings; a few live-data methods simply reuse
 * the deleted-data ones. Message threads are the involved case: CreateMessage splits each
 * message's text at object replacement characters into separate text and attachment rows, using
 * CreateMsgItem for the shared fields and SplitExt for the split. It also records every attachment
 * it builds in a table the caller supplies. The class holds no fields, so calls share no state.
 */
using System;
using System.Collections.Generic;
using MonoMac.Foundation;
using ZALRELIN.Device;
using SafeEraser.Model;

namespace SafeEraser
{
    public static class ScanDataTransformer
    {
        /// <summary>
        /// Copies a deleted contact field for field; the phone and email values and their counts
        /// are taken as already prepared by the device object, unlike CreateContacts, which builds
        /// them.
        /// </summary>
        public static ContactItem CreateDeletedContact(IDeletedContact obj)
        {
            ContactItem ci = new ContactItem ();
            ci.FirstName = obj.FirstName;
            ci.MiddleName = obj.MiddleName;
            ci.LastName = obj.LastName;
            ci.ShowName = obj.ShowName;
            ci.Phone = obj.Phones;
            ci.PhoneCount = obj.PhonesCount; 
            ci.Email = obj.Emails;
            ci.EmailCount = obj.EmailsCount; 
            ci.Company = obj.Company;
            return ci;
        }
        /// <summary>
        /// Builds a thread summary for a deleted conversation: only the newest SMS, the last in
        /// SmsItems, becomes a message row, so the result is a one-item preview plus the full
        /// address list.
        /// </summary>
        public static MsgSessionItem CreateDeletedMessage(IThreadItem obj)
        {
            MsgSessionItem msi = new  MsgSessionItem();
            msi.SessionId = obj.Id;
            msi.SessionName = obj.Threadname;
            msi.LastSmsTime = obj.LastSmsTime.ToString();
            msi.Type = obj.Type;
            // A thread counts as a group when it has more than one address; every message row
            // carries this flag.
            bool group = false;
            if(obj.Addresses.Count>1)
            {
                group = true;
            }
            var mi = new MessageItem ();
            var msa = new MsgAddress ();
            // With no SMS items the session is returned with no message rows but still with its
            // addresses.
            if (obj.SmsItems.Count >=1) 
            {
                ISmsItem sms = obj.SmsItems[obj.SmsItems.Count - 1];
                mi.MsgId = sms.Id;
                mi.ParentId = sms.ThreadId;
                mi.CreateTime = sms.Createtime.ToString();
                mi.Type = sms.Type;
                mi.SentFromSelf = sms.SendedByMe;
                mi.SentSuccess = sms.SendSuccess;
                mi.group = group;
                msa.Name = sms.IAddress.Name;
                msa.Phone = sms.IAddress.Address;
                mi.address = msa;
                mi.Subject = sms.Subject;
                mi.Text = sms.Text;
                mi.HasAttachment = false;
                msi.MsgItems.Add(mi);
            }
            foreach (IPhoneAddress address in obj.Addresses)
            {
                // A fresh MsgAddress is needed for each participant, because the earlier instance
                // is already attached to the preview message.
                msa = new MsgAddress ();
                msa.Phone = address.Address;
                msa.Name = address.Name;
                msi.MsgAddresses.Add(msa);
            }
            return msi;
        }
        public static CallHistoryItem CreateDeletedCallHistory(ICallHistory obj)
        {
            CallHistoryItem chi = new CallHistoryItem ();
            chi.Company = obj.Company;
            chi.Name = obj.Name;
            chi.Phone = obj.Phone;
            chi.Date = obj.Date.ToString();
            chi.CallHistoryType = obj.HistoryType;
            chi.Duration = obj.Duration;
            return chi;
        }
        /// <summary>
        /// Copies a deleted reminder; two specific reminder list names are replaced with shorter
        /// labels, and any other list name is kept unchanged.
        /// </summary>
        public static CalendarItem CreateDeletedCalendarReminder(IDeletedCalendarReminder obj)
        {
            CalendarItem ci = new CalendarItem ();
            ci.CreateTime = obj.CreateTime;
            ci.StartTime = obj.StartTime;
            ci.EndTime = obj.EndTime;

            if (obj.List == "提醒事项")
            {
                ci.List = "提醒";
            }
            else if (obj.List == "Reminders")
            {
                ci.List = "Reminder"; 
            }
            else
            {
                ci.List = obj.List;
            }
            ci.Title = obj.Title;
            ci.Note = obj.Note;
            ci.Locaton = obj.Location;
            ci.IsReminder = obj.IsReminder;
            return ci;
        }
        public static NoteItem CreateDeletedNotes(INote obj)
        {
            NoteItem ni = new NoteItem ();
            ni.Author = obj.Author;
            ni.Summary = obj.Summary;
            ni.CreateTime = obj.CreateTime.ToString();
            ni.ModifiedTime = obj.ModifiedTime.ToString();
            ni.Title = obj.Title;
            ni.Content = obj.Content;
            return ni;
        }
        public static BookmarkItem CreateDeletedSafariBookmark(IDeletedSafariBookMark obj)
        {
            var bi = new BookmarkItem ();
            bi.FolderName = obj.FolderName;
            bi.Name = obj.Name;
            bi.URL = obj.Url;
            return bi;
        }
        public static PhotoItem CreateDeletedPhotos(IDeletedPhoto obj)
        {
            PhotoItem pi = new PhotoItem();
            pi.Name = obj.Name;
            pi.Path = obj.Path;
            pi.CreateTime = obj.Date;
            pi.Size = obj.Size;
            // A photo with no local copy points at the random.jpg image in the app bundle's
            // resource folder, so the view always has a file path to show.
            if(!string.IsNullOrEmpty(obj.localPath))
            {
                pi.LocalPath = obj.localPath;
            }
            else
            {
                pi.LocalPath = NSBundle.MainBundle.ResourcePath + "/random.jpg";
            }
            return pi;
        }
        public static VoiceMemoItem CreateDeletedVoiceMemo(IDeletedVoiceMemo obj)
        {
            VoiceMemoItem vmi  = new VoiceMemoItem();
            vmi.Title = obj.Title;
            vmi.Duration = obj.Duration;
            vmi.Date = obj.CreateTime.ToString();

            return vmi;
        }
        /// <summary>
        /// Expands a live thread into one row per piece of content rather than one row per SMS;
        /// mappingTable must be non-null, and afterwards it maps each created MsgAttachment back to
        /// the device attachment it came from.
        /// </summary>
        public static MsgSessionItem CreateMessage(IThreadItem obj, Dictionary<NSObject, object> mappingTable)
        {
            MsgSessionItem msi = new MsgSessionItem();
            msi.SessionId = obj.Id;
            msi.SessionName = obj.Threadname;
            msi.LastSmsTime = obj.LastSmsTime.ToString();
            msi.Type = obj.Type;
            bool group = false;
            if(obj.Addresses.Count>1)
            {
                group = true;
            }
            foreach (ISmsItem sms in obj.SmsItems)
            {
                // Attachments are collected per SMS in device order, which is the order the
                // placeholders in the text consume them.
                List<MsgAttachment> attachments = new List<MsgAttachment> ();
                foreach (IAttachment att in sms.Attchments)
                {
                    var attachment = new MsgAttachment ();
                    attachment.AttachmentId = att.Id;
                    attachment.ParentId = att.SmsId;
                    attachment.CreateTime = att.CreateTime.ToString();
                    attachment.Path = att.Path;
                    attachment.Name = att.NameInDev;
                    attachment.BackupName = att.BackupName;
                    attachment.Size = (int)att.Size;

                    attachments.Add(attachment);
                    mappingTable.Add(attachment, att);
                }
                // U+FFFC, the object replacement character, marks where an attachment sits in the
                // message text; it is swapped for the @##@ marker so SplitExt can cut the text at
                // each position.
                if (sms.Text.Contains ("\ufffc")) 
                {
                    var text = sms.Text.Replace ("\ufffc", "@##@");

                    // A non-empty subject gets its own row ahead of the content rows, with no text
                    // and no attachment.
                    if (sms.Subject!=null&&sms.Subject!=string.Empty)
                    {
                        var si = CreateMsgItem(sms, group);
                        si.Subject = sms.Subject;
                        si.Text = null;
                        si.HasAttachment = false;
                        msi.MsgItems.Add (si);
                    }

                    // SplitExt keeps each marker as an element, so "hi@##@@##@" gives "hi",
                    // "@##@", "", "@##@", "": a text row, then one row per marker, while the empty
                    // pieces are skipped further down.
                    var strs=SafeEraser.ScanDataTransformer.SplitExt(text, "@##@");

                    int attIndex=0;
                    foreach (var s in strs)
                    {
                        if(s.Contains ("@##@"))
                        {
                            // Each marker takes the next unused attachment; with one attachment
                            // and two markers the second marker finds attIndex 1 equal to the
                            // count and falls through.
                            if (attIndex < attachments.Count)
					        {
                                var si = CreateMsgItem(sms, group);
                                MsgAttachment att = attachments[attIndex];
                                si.Attachments.Add(att);
                                attIndex++;
                                si.Subject = null;
                                si.Text = null;
                                si.HasAttachment = true;
                                msi.MsgItems.Add(si);
					        }
                            else
                            {
                                // Extra markers add a row only when the SMS has no attachments at
                                // all, giving an attachment-flagged row with an empty attachment
                                // list; when some attachments exist, surplus markers add nothing.
                                if (attachments.Count == 0)
						        {
                                    var si = CreateMsgItem(sms, group);

                                    si.Subject = null;
                                    si.Text = null;
                                    si.HasAttachment = true;
                                    msi.MsgItems.Add(si);
                                    
						        }
                            }
						    
                        }
                        else
                        {
                            // Empty pieces come from adjacent markers or a marker at either end of
                            // the text, and produce no row.
                            if (s!=null&&s!=string.Empty) 
                            {
                                var si = CreateMsgItem(sms, group);
                                si.Subject = null;
                                si.Text = s;
                                si.HasAttachment = false;
                                msi.MsgItems.Add(si);
                            }
                            
                        }
                        
                    }
                }
                else
                {
                    // Text with no placeholders becomes a single row carrying both subject and
                    // text.
                    var si = CreateMsgItem(sms, group);

                    si.Subject = sms.Subject;
                    si.Text = sms.Text;  
                    si.HasAttachment = false;
                    msi.MsgItems.Add(si);
                }
                
            }
            foreach (IPhoneAddress address in obj.Addresses)
            {
                MsgAddress msa = new MsgAddress ();
                msa.Phone = address.Address;
                msa.Name = address.Name;
                msi.MsgAddresses.Add(msa);
            }
            return msi;
        }

        /// <summary>
        /// Live call history uses exactly the same mapping as deleted call history.
        /// </summary>
        public static CallHistoryItem CreateCallHistory(ICallHistory obj)
        {
            return CreateDeletedCallHistory(obj);
        }

        /// <summary>
        /// Builds a live contact and assembles the display name and the joined phone and email
        /// strings itself.
        /// </summary>
        public static ContactItem CreateContacts(IContact obj)
        {
            ContactItem ci = new ContactItem ();
            string formalName = string.Empty;
            // ShowName joins family, middle and given name in that order with the contact
            // separator token; family "Li" and given "Wei" give "Li", separator, "Wei", while a
            // family name alone keeps its trailing separator.
            if(!string.IsNullOrEmpty(obj.FamilyName))
            {
                formalName = obj.FamilyName + "处理联系人::分隔符";
            }
            if(!string.IsNullOrEmpty(obj.MiddleName))
            {
                formalName = formalName + obj.MiddleName + "处理联系人::分隔符";
            }
            if(!string.IsNullOrEmpty(obj.GivenName))
            {
                formalName += obj.GivenName;
            }
            ci.FirstName = obj.GivenName;//Name
            ci.MiddleName = obj.MiddleName;
            ci.LastName = obj.FamilyName;
            ci.ShowName = formalName;

            string phones = string.Empty;
            //Phone number
            foreach (IContactNormalProperty phone in obj.PhoneNumbers) 
            {
                // Empty numbers are left out of the joined string, yet PhoneCount below counts
                // every entry, so the count can exceed the number of joined values.
                if (!string.IsNullOrEmpty (phone.Value)) 
                {
                    phones += phone.Value + "表格::分隔符";
                }
            }
            if (!string.IsNullOrEmpty (phones)) 
            {
                // Removes the single trailing separator, so two numbers "1" and "2" end up as "1",
                // separator, "2".
                phones = phones.Substring (0, phones.Length - "表格::分隔符".Length);
            }
            ci.Phone = phones;//PhoneNumbers
            ci.PhoneCount = obj.PhoneNumbers.Count;

            string emailstr = string.Empty;
            foreach (IContactNormalProperty email in obj.Emails) 
            {
				if (!string.IsNullOrEmpty (email.Value)) 
                {
                    emailstr = emailstr + email.Value + "表格::分隔符";
				}
			}
            if (!string.IsNullOrEmpty (emailstr)) 
            {
                // Same trimming as for phones; EmailCount likewise counts empty entries too.
                emailstr = emailstr.Substring (0, emailstr.Length - "表格::分隔符".Length);
            }
            ci.Email = emailstr;//Emails
            ci.EmailCount = obj.Emails.Count;

            string company = string.Empty;
            // Company names from all organizations are appended with no separator between them.
            foreach (IOrganizationProperty organization in obj.Organizations) 
            {
                if (!string.IsNullOrEmpty (organization.Company)) 
                {
                    company += organization.Company;
                }
            }
            ci.Company = company;

            return ci;
        }
        public static CalendarItem CreateReminder(IReminder obj)
        {
            CalendarItem ci = new CalendarItem ();
            ci.Title = obj.Title;
            ci.Note = obj.Note;

            return ci;
        }
        /// <summary>
        /// Live notes use the same mapping as deleted notes.
        /// </summary>
        public static NoteItem CreateNote(INote obj)
        {
            return CreateDeletedNotes(obj);
        }
             
        public static PhotoItem CreatePhoto(IPhoto obj)
        {
            PhotoItem pi = new PhotoItem ();
            pi.Name = obj.FileName;
            pi.Path = obj.Path;
            var date = obj.AddedTime;
            // The components are formatted without zero padding, so month 3, day 5 at 7:04:09
            // becomes year/3/5 7:4:9.
            pi.CreateTime = string.Format("{0}/{1}/{2} {3}:{4}:{5}", 
                                          date.Year, 
                                          date.Month, 
                                          date.Day, 
                                          date.Hour, 
                                          date.Minute, 
                                          date.Second);
            date = obj.ModifiedTime;
            pi.ModifiedTime = string.Format("{0}/{1}/{2} {3}:{4}:{5}", 
                                            date.Year, 
                                            date.Month,
                                            date.Day, 
                                            date.Hour, 
                                            date.Minute, 
                                            date.Second);
            pi.Size = (int)obj.Size;
            pi.Duration = obj.Duration;
            return pi;
        } 

        public static SafariHistoryItem CreateBrowserHistory(IBrowserHistory obj)
        {
            SafariHistoryItem shi = new SafariHistoryItem ();
            shi.Name = obj.PageName;
            shi.Date = obj.Date.ToString();
            shi.URL = obj.Url;
            return shi;
        } 

        public static NSObject CreateCalendar(ICalendar obj)
        {
            return NSNumber.FromInt16(1);
        }

        public static SafariCacheItem CreateBrowserCache(IBrowserCache obj)
        {
            SafariCacheItem ci = new SafariCacheItem ();
            ci.Name = obj.Name;
            ci.Date = obj.CreateTime.ToString();
            ci.Size = obj.Size;
            ci.DevPath = obj.DevPath;
            return ci;
        } 

        public static SafariCookieItem CreateBrowserCookie(IBrowserCookie obj)
        {
            SafariCookieItem ci = new SafariCookieItem ();
            ci.PageTitle = obj.PageTitle;
            ci.PageURL = obj.PageUrl;
            return ci;
        }       

        public static KeyBoardCacheItem CreateKeyboardRecord(IKeyboardRecord obj)
        {
            KeyBoardCacheItem ci = new KeyBoardCacheItem ();
            ci.DBFileName = obj.DBFileName;
            ci.Input = obj.Input;
            ci.Times = obj.Times;
            ci.Words = obj.Words;
            return ci;
        } 

        public static ContactItem CreateContact(IContact obj)
        {
            ContactItem ci = new ContactItem ();
            ci.FirstName = obj.GivenName;
            ci.MiddleName = obj.MiddleName;
            ci.LastName = obj.FormalName;
            ci.ShowName = obj.FullName;
            return ci;
        }
        /// <summary>
        /// Fills the per-message fields shared by every row that CreateMessage creates for one SMS;
        /// callers then set Subject, Text and HasAttachment for the row type.
        /// </summary>
        public static MessageItem CreateMsgItem(ISmsItem smsItem,bool isGroup)
        {
            MessageItem mi = new MessageItem ();
            mi.MsgId = smsItem.Id;
            mi.ParentId = smsItem.ThreadId;
            mi.CreateTime = smsItem.Createtime.ToString();
            mi.Type = smsItem.Type;
            mi.SentFromSelf = smsItem.SendedByMe;
            mi.SentSuccess = smsItem.SendSuccess;
            mi.group = isGroup;
            MsgAddress address = new MsgAddress ();
            address.Name = smsItem.IAddress.Name;
            address.Phone = smsItem.IAddress.Address;
            mi.address = address;
            return mi;
        }

        /// <summary>
        /// Extension method that splits sourceString at each occurrence of splitString while
        /// keeping the separator itself as its own element between the pieces.
        /// </summary>
        public static string[] SplitExt(this string sourceString, string splitString)
        {
            List<string> list = new List<string> ();

            string str = string.Empty;
            // Each pass moves the text before the next separator into the list, adds the
            // separator, and drops both from sourceString, so the loop ends once no separator
            // remains.
            while(sourceString.IndexOf(splitString)>-1)
            {
                str = sourceString.Substring (0, sourceString.IndexOf (splitString));
                sourceString = sourceString.Substring (sourceString.IndexOf (splitString) + splitString.Length);
                list.Add (str);
                list.Add (splitString);

            }
            // The remainder is always appended, so the result is never empty: text without a
            // separator yields a one-element array, and "a@##@" yields "a", "@##@", "".
            list.Add (sourceString);
            return list.ToArray ();
        }
    }
}
