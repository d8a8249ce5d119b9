/* Stand-in for pe.dll (the projection engine): geodesic distance/azimuths between two points
   and the point at a distance/azimuth from a point on an ellipsoid, by Vincenty's inverse and
   direct formulae. Angles in radians, distances in the units of the semi-major axis a; e2 is
   the square of the first eccentricity. Returns 0 on success, -1 when the inverse iteration
   does not converge (nearly antipodal points), leaving the outputs unchanged. */
#include <math.h>

static double norm_angle(double x)
{
    while (x > M_PI) x -= 2.0 * M_PI;
    while (x <= -M_PI) x += 2.0 * M_PI;
    return x;
}

long long pe_geodesic_distance(double a, double e2, double lam1, double phi1,
    double lam2, double phi2, double *distance, double *azi12, double *azi21)
{
    double f = 1.0 - sqrt(1.0 - e2), b = a * (1.0 - f);
    double L = norm_angle(lam2 - lam1);
    double U1 = atan((1.0 - f) * tan(phi1)), U2 = atan((1.0 - f) * tan(phi2));
    double sinU1 = sin(U1), cosU1 = cos(U1), sinU2 = sin(U2), cosU2 = cos(U2);
    double lambda = L, lambdaP, sinSigma, cosSigma, sigma, sinAlpha, cos2Alpha, cos2SigmaM, C;
    double sinLambda, cosLambda;
    int iter = 200;

    do {
        sinLambda = sin(lambda);
        cosLambda = cos(lambda);
        sinSigma = sqrt((cosU2 * sinLambda) * (cosU2 * sinLambda) +
            (cosU1 * sinU2 - sinU1 * cosU2 * cosLambda) * (cosU1 * sinU2 - sinU1 * cosU2 * cosLambda));
        if (sinSigma == 0.0) {          /* coincident points */
            *distance = 0.0;
            *azi12 = 0.0;
            *azi21 = 0.0;
            return 0;
        }
        cosSigma = sinU1 * sinU2 + cosU1 * cosU2 * cosLambda;
        sigma = atan2(sinSigma, cosSigma);
        sinAlpha = cosU1 * cosU2 * sinLambda / sinSigma;
        cos2Alpha = 1.0 - sinAlpha * sinAlpha;
        cos2SigmaM = cos2Alpha != 0.0 ? cosSigma - 2.0 * sinU1 * sinU2 / cos2Alpha : 0.0;
        C = f / 16.0 * cos2Alpha * (4.0 + f * (4.0 - 3.0 * cos2Alpha));
        lambdaP = lambda;
        lambda = L + (1.0 - C) * f * sinAlpha *
            (sigma + C * sinSigma * (cos2SigmaM + C * cosSigma * (-1.0 + 2.0 * cos2SigmaM * cos2SigmaM)));
    } while (fabs(lambda - lambdaP) > 1e-12 && --iter > 0);
    if (iter == 0) return -1;

    double uSq = cos2Alpha * (a * a - b * b) / (b * b);
    double A = 1.0 + uSq / 16384.0 * (4096.0 + uSq * (-768.0 + uSq * (320.0 - 175.0 * uSq)));
    double B = uSq / 1024.0 * (256.0 + uSq * (-128.0 + uSq * (74.0 - 47.0 * uSq)));
    double deltaSigma = B * sinSigma * (cos2SigmaM + B / 4.0 * (cosSigma * (-1.0 + 2.0 * cos2SigmaM * cos2SigmaM) -
        B / 6.0 * cos2SigmaM * (-3.0 + 4.0 * sinSigma * sinSigma) * (-3.0 + 4.0 * cos2SigmaM * cos2SigmaM)));

    *distance = b * A * (sigma - deltaSigma);
    *azi12 = norm_angle(atan2(cosU2 * sinLambda, cosU1 * sinU2 - sinU1 * cosU2 * cosLambda));
    /* forward azimuth at point 2, turned round: the azimuth from point 2 back to point 1 */
    *azi21 = norm_angle(atan2(cosU1 * sinLambda, -sinU1 * cosU2 + cosU1 * sinU2 * cosLambda) + M_PI);
    return 0;
}

long long pe_geodesic_coordinate(double a, double e2, double lam1, double phi1,
    double distance, double azi12, double *lam2, double *phi2)
{
    double f = 1.0 - sqrt(1.0 - e2), b = a * (1.0 - f);
    double sinAlpha1 = sin(azi12), cosAlpha1 = cos(azi12);
    double tanU1 = (1.0 - f) * tan(phi1), cosU1 = 1.0 / sqrt(1.0 + tanU1 * tanU1), sinU1 = tanU1 * cosU1;
    double sigma1 = atan2(tanU1, cosAlpha1);
    double sinAlpha = cosU1 * sinAlpha1, cos2Alpha = 1.0 - sinAlpha * sinAlpha;
    double uSq = cos2Alpha * (a * a - b * b) / (b * b);
    double A = 1.0 + uSq / 16384.0 * (4096.0 + uSq * (-768.0 + uSq * (320.0 - 175.0 * uSq)));
    double B = uSq / 1024.0 * (256.0 + uSq * (-128.0 + uSq * (74.0 - 47.0 * uSq)));
    double sigma = distance / (b * A), sigmaP, sinSigma, cosSigma, cos2SigmaM;
    int iter = 200;

    do {
        cos2SigmaM = cos(2.0 * sigma1 + sigma);
        sinSigma = sin(sigma);
        cosSigma = cos(sigma);
        double deltaSigma = B * sinSigma * (cos2SigmaM + B / 4.0 * (cosSigma * (-1.0 + 2.0 * cos2SigmaM * cos2SigmaM) -
            B / 6.0 * cos2SigmaM * (-3.0 + 4.0 * sinSigma * sinSigma) * (-3.0 + 4.0 * cos2SigmaM * cos2SigmaM)));
        sigmaP = sigma;
        sigma = distance / (b * A) + deltaSigma;
    } while (fabs(sigma - sigmaP) > 1e-12 && --iter > 0);

    cos2SigmaM = cos(2.0 * sigma1 + sigma);
    sinSigma = sin(sigma);
    cosSigma = cos(sigma);
    double tmp = sinU1 * sinSigma - cosU1 * cosSigma * cosAlpha1;
    *phi2 = atan2(sinU1 * cosSigma + cosU1 * sinSigma * cosAlpha1,
        (1.0 - f) * sqrt(sinAlpha * sinAlpha + tmp * tmp));
    double lambda = atan2(sinSigma * sinAlpha1, cosU1 * cosSigma - sinU1 * sinSigma * cosAlpha1);
    double C = f / 16.0 * cos2Alpha * (4.0 + f * (4.0 - 3.0 * cos2Alpha));
    double L = lambda - (1.0 - C) * f * sinAlpha *
        (sigma + C * sinSigma * (cos2SigmaM + C * cosSigma * (-1.0 + 2.0 * cos2SigmaM * cos2SigmaM)));
    *lam2 = norm_angle(lam1 + L);
    return 0;
}
