/*
 * Validates a Bulletin. It requires a name and a publisher, and it requires that the time not fall
 * in a year before the current one. It then checks every form entry. Unlike the other verifiers,
 * the form loop does not stop at the first bad entry: it appends a message for each and fails only
 * after seeing them all.
 */
using System;
using PatrolModel.Notificaton;

namespace PatrolModel.Verify
{
    public class BulletinVerifier : BaseParameterVerifier<Bulletin>
    {
        public override bool VerifyPara(Bulletin bulletin, out string error)
        {
            // Starting from null lets the check after the loop tell whether any message was
            // appended.
            error = null;

            if (bulletin == null)
            {
                error = "参数不能为空";
                return false;
            }

            if (bulletin.Name == null)
            {
                error = "请输入公告名称";
                return false;
            }

            if (bulletin.Publisher == null)
            {
                error = "发布者不能为空";
                return false;
            }
            // Only the year is compared. A time from earlier in the current year passes, while any
            // date last year fails.
            if (bulletin.Time.Year < DateTime.Now.Year)
            {
                error = "请输入正确的发布时间";
                return false;
            }

            if (bulletin.FormInfos?.Count > 0)
            {
                //判断是否有空行
                foreach (var item in bulletin.FormInfos)
                {
                    if (item.Required)
                    {
                        if (item.Content == null || item.Content.Trim().Length <= 0)
                        {
                            // Appending to null behaves like appending to "", so the first message
                            // starts the text. The continue skips the length check for that entry.
                            error += item.Header + "不能为空\n";
                            continue;
                        }
                    }
                    // Content of exactly 3000 characters is already flagged. Unlike the
                    // required-field message, this one has no trailing newline.
                    if (item.Content?.Length >= 3000)
                    {
                        error += item.Header + "字数超长";
                    }
                }
                if (error != null) return false;
            }
            else
            {
                // A null or empty FormInfos list lands here.
                error = "请至少输入一项内容";
                return false;
            }

            return true;
        }
    }
}
