/*
 * Carries a required begin and end date for a query and uses IValidatableObject to check that the
 * range does not run backwards.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel;

namespace PatrolWebApi.Dto
{
    public class DateQueryDto : IValidatableObject
    {
        /// <summary>
        /// 开始日期,后台处理时skipTime.
        /// </summary>
        [Required(ErrorMessage = "请输入开始日期")]
        [Description("开始日期")]
        public DateTime? Begin { get; set; }


        /// <summary>
        /// 结束日期
        /// </summary>
        [Required(ErrorMessage = "请输入结束日期")]
        [Description("结束日期")]
        public DateTime? End { get; set; }


        #region IValidatebleObject成员

        public IEnumerable<ValidationResult> Validate(ValidationContext validationContext)
        {
            // The lifted comparison on nullable dates is false when either side is null, so a
            // missing date gives no error here and is left to Required. Equal dates also pass.
            if (this.Begin > this.End)
            {
                yield return new ValidationResult("开始日期不能大于结束日期");
            }
        }

        #endregion
    }
}
