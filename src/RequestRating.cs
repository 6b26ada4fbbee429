/*
 * A MinotiaBehaviour that gets an injected IRatingService and serialized delay and rate settings,
 * and calls RequestRatingOnStart from Start.
 */
using UnityEngine;
using Zenject;
using Minotia.Social;

public partial class RequestRating : MinotiaBehaviour
{
    [Inject]
    IRatingService ratingService;
    
    [SerializeField]
    int firstRequestDelay = 4;
    [SerializeField]
    int ratingRequestRate = 4;

    public int ratingsRequested { get; protected set; }

    void Start()
    {
        RequestRatingOnStart();
    }
}
