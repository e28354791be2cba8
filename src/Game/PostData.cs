/*
 * Defines plain mailbox containers for a post, its sender, its attachments and a receive request,
 * and converts STPost and STSenderProfile records into them. adapterPostData copies the post
 * fields one by one, builds the sender through adapterGameFriendData and copies each attachment
 * into a new PostAttachments object, so the sender and attachment objects are new copies. The
 * adapter does not fill m_Index, goodsKey, attachmentsName or imgProfile, so they keep their
 * default values.
 */
using Api;
using System.Collections.Generic;
using UnityEngine;

namespace Game
{
    /// <summary>
    /// 게임 우편함 컨테이너
    /// </summary>
    public class PostData
    {
        public int m_Index;
        public string postId;
        public int postType;
        public SenderProfile senderProfile;
        public string title;
        public string content;
        /// <summary>
        /// Copied unchanged from STPost.sendDtm. No conversion happens here.
        /// </summary>
        public long sendDtm;
        public int worldNum;
        public List<PostAttachments> postAttachments;
        public int reason;
        public bool persistent;

        public string goodsKey;
        public string attachmentsName;
        public Texture imgProfile;
    }

    /// <summary>
    /// 발송자 컨테이너
    /// </summary>
    public class SenderProfile
    {
        public string mid;
        public bool showProfile;
        public string displayName;
        public string pictureUrl;
        public string statusMessage;
    }

    /// <summary>
    /// 우편 첨부파일 컨테이너
    /// </summary>
    public class PostAttachments
    {
        public string attachmentType;   // 첨부파일 타입 COIN / DIA / STAMINA
        public int amount;              // 개수
    }

    /// <summary>
    /// 우편 첨부파일 수령
    /// </summary>
    public class PostReceive
    {
        public int index;
        public string postId;
        public string btnType;          /* 버튼 타입 */
        public string goodsType;        /* 아이템 종류 */
        /// <summary>
        /// Holds a Transform reference; nothing in these adapters sets it.
        /// </summary>
        public Transform target;    /* 받기 버튼 or 받기 버튼 다음 */
    }

    /// <summary>
    /// 우편함 데이터
    /// </summary>
    public class PostDataUtil
    {

        /// <summary>
        /// 우편함 데이터 
        /// </summary>
        public static PostData adapterPostData(STPost stPost)
        {
            PostData postData = new PostData();
            // This empty profile is replaced a few lines later by the result of
            // adapterGameFriendData.
            postData.senderProfile = new SenderProfile();
            postData.postAttachments = new List<PostAttachments>();

            postData.postId = stPost.postId;
            postData.postType = stPost.postType;

            // stPost.senderProfile is read field by field, so it must not be null.
            postData.senderProfile = adapterGameFriendData(stPost.senderProfile);

            postData.title = stPost.title;
            postData.content = stPost.content;
            postData.sendDtm = stPost.sendDtm;
            postData.worldNum = stPost.worldNum;
            postData.reason = stPost.reason;
            postData.persistent = stPost.persistent;

            // Reading Length requires stPost.postAttachments to be non-null. An empty array gives
            // an empty list, and attachment order is kept.
            for (int i = 0; i < stPost.postAttachments.Length; i++)
            {
                PostAttachments postAttachments = new PostAttachments();
                postAttachments.attachmentType = stPost.postAttachments[i].attachmentType;
                postAttachments.amount = stPost.postAttachments[i].amount;

                postData.postAttachments.Add(postAttachments);
            }

            return postData;
        }

        /// <summary>
        /// Copies field by field. A null stGameFriend throws on the first field read.
        /// </summary>
        public static SenderProfile adapterGameFriendData(STSenderProfile stGameFriend)
        {
            SenderProfile sender = new SenderProfile();
            sender.mid = stGameFriend.mid;
            sender.showProfile = stGameFriend.showProfile;
            sender.displayName = stGameFriend.displayName;
            sender.pictureUrl = stGameFriend.pictureUrl;
            sender.statusMessage = stGameFriend.statusMessage;

            return sender;
        }

    }
}
